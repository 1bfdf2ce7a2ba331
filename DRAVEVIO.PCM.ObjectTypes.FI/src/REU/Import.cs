/*
 * Imports an SCL configuration file (.cid) into a navigator node and exports a node, using tools
 * fetched from the kernel. ImportConfiguration first walks up the node tree for a protocol name
 * and reads the node's type and revision. For IEC61850 protocols the user picks the file; for all
 * others it is looked up under the add-on root by protocol, type and revision. In both cases the
 * IED name is read from the file's first IED element, and ImportFile runs the import that fits the
 * node's structure type. ImportFile then reloads the node and sets its IEDType from the file's IED
 * type, reporting every failure in a message box rather than throwing it.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.Utility.Exceptions;

namespace DRAVEVIO.PCM.ObjectTypes.FI.REU
{

	/// <summary>
	/// Object to import a whole configuration
	/// </summary>
	public class Import
	{
		/// <summary>
		/// Set by GetProtocol at the start of each ImportConfiguration call; it is empty when no
		/// ancestor node carries a ProtocolName.
		/// </summary>
		private string protocolName="";
        /// <summary>
        /// Supplies every user-visible text by key from the assembly's embedded resources.
        /// </summary>
        private ResourceManager resourceManager = new ResourceManager("REU610.Dyn_FIObjectTypeCommon", System.Reflection.Assembly.GetExecutingAssembly());
        /// <summary>
        /// One dialog instance is reused for every import from this object, so it keeps the last
        /// chosen folder between calls.
        /// </summary>
        private OpenFileDialog openDlg=new OpenFileDialog();
		/// <summary>
		/// Folder under the root directory that holds one subfolder per protocol with the installed
		/// .cid files.
		/// </summary>
		private const string PATH_COMMUNICATION_DESCRIPTION = "Communication";
		private const string PATH_SYSTEMFUNCTION_DESCRIPTION = "System Functions";
		public const string APPLICATION_FUNCTIONS_PROPERTY = "ApplicationFunctions";
		public const string FI_OBJECTTYPE_PROPERTY_TABLE = "FiObjectType";
		private const string SCL_VERSION="2.0";

		private const string PATH_PARAMETER_DESCRIPTION="Parameters";
		public const string PARAMETER_DESCRIPTIONS_PROPERTY="ParameterDescriptionFiles";
		
		public Import()
		{
		}

		/// <summary>
		/// The success flag from ImportFile is not passed on, so callers learn about failures only
		/// through the message boxes.
		/// </summary>
		public void ImportConfiguration(IPCMNavigatorStructureObject nso)
		{
		
			// string-Variablen für die Prüfung der 
			// im Parameter Deskriptor angegebenen Datei
			System.Collections.ArrayList oCTVTFBSetFiles = new System.Collections.ArrayList();
			System.Collections.ArrayList oBUFBSetFiles = new System.Collections.ArrayList();
			string strCurrSCLFilePath = "";
			string selectedIEDType = "";
			string selectedRevision = "";

			// Hole das Protocol und entscheide welcher Import-Typ aufgerufen wird
			protocolName=GetProtocol(nso);
			// The revision is stored per type: for an IEDType value X, the property read is
			// RevisionX. If either read throws, the error is shown and the method carries on with
			// whatever strings were already set.
			try
			{
				selectedIEDType = nso.Dso.GetPropertyValue("IEDType").ToString();
				selectedRevision = nso.Dso.GetPropertyValue("Revision"+selectedIEDType).ToString();
			}
			catch(Exception ex)
			{
				MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + DRAVEVIO.PCM.ObjectTypes.FI.REU.Helper.GetInnerErrors(ex),resourceManager.GetString("import"),MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
			
			// Any protocol name beginning with IEC61850 (case-sensitive) uses a user-chosen file.
			// Every other name, including an empty one, uses the installed file.
			if(protocolName.StartsWith("IEC61850"))
			{
				openDlg.Title=resourceManager.GetString("import");
				openDlg.RestoreDirectory=true;
				openDlg.FilterIndex=0;
				openDlg.DefaultExt="cid";
				openDlg.Filter="SPAZC 40x configuration (*.cid)|*.cid";
				if (openDlg.ShowDialog()==DialogResult.OK)
				{
					// A typed file name can bypass the dialog filter, so the extension is checked
					// again. Upper-casing it lets both .cid and .CID through.
					if(System.IO.Path.GetExtension(openDlg.FileName).ToUpperInvariant().Equals(".CID"))
					{
						string strIEDName = "";
						// Hole den IED-Namen aus der SCL-Datei
						strIEDName = this.GetIEDNameFromSCL(openDlg.FileName);
						// An empty name from GetIEDNameFromSCL makes ImportFile stop with a
						// message.
						ImportFile(nso,strIEDName,openDlg.FileName);
					}
					else
					{
						MessageBox.Show(resourceManager.GetString("selectedFileNotValid") + "\n\n" + openDlg.FileName,resourceManager.GetString("import"),MessageBoxButtons.OK,MessageBoxIcon.Error);
					}
				}
			}
			else
			{
				// string-Variablen für die Prüfung der 
				// im Parameter Deskriptor angegebenen Datei
                strCurrSCLFilePath = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(GetConPackRootDirectory(), PATH_COMMUNICATION_DESCRIPTION), protocolName), selectedIEDType + "_" + selectedRevision + ".cid");
				
				// For protocol P, type T and revision 2, the file checked is
				// <root>\Communication\P\T_2.cid.
				if (System.IO.File.Exists(strCurrSCLFilePath))
				{
					string strIEDName = "";
					// Hole den IED-Namen aus der SCL-Datei
					strIEDName = this.GetIEDNameFromSCL(strCurrSCLFilePath);
					ImportFile(nso, strIEDName, strCurrSCLFilePath);
				}
				else
				{
					MessageBox.Show(resourceManager.GetString("selectedFileNotValid") + "\n\n" + strCurrSCLFilePath,resourceManager.GetString("import"),MessageBoxButtons.OK,MessageBoxIcon.Hand);
					return;
				}

			}
		}

		/// <summary>
		/// Returns false when the SCLHandler tool is missing or ExportSCL throws, after showing a
		/// message in either case; otherwise it returns true.
		/// </summary>
		public bool ExportFile(IPCMNavigatorStructureObject nso)
		{
			bool returnValue = true;
			IPCMSCLHandler sclHandler=(IPCMSCLHandler)nso.Kernel.GetToolDescriptorInstance("SCLHandler");
			if(sclHandler == null)
			{
				MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + resourceManager.GetString("sclHandlerNotFound"),resourceManager.GetString("export"),MessageBoxButtons.OK,MessageBoxIcon.Hand);
				return false;
			}
			try
			{
				sclHandler.ExportSCL(nso);
			}
			catch(Exception ex)
			{
				MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + DRAVEVIO.PCM.ObjectTypes.FI.REU.Helper.GetInnerErrors(ex),resourceManager.GetString("export"),MessageBoxButtons.OK,MessageBoxIcon.Hand);
				returnValue = false;
			}
			return returnValue;
		}
		/// <summary>
		///  Methode importiert die angegebene Datei
		/// </summary>
		/// <param name="nso"></param>
		/// <param name="iedName"></param>
		/// <param name="sclFileName"></param>
		/// <returns></returns>
		private bool ImportFile(IPCMNavigatorStructureObject nso, string iedName,string sclFileName)
		{
			// The flag turns false only when a chosen import call throws. Structure types other
			// than DataObjects and DataTypeTemplates run no import at all and go straight to the
			// IEDType update below.
			bool importSuccesfull = true;
			bool importe61850 = false;

			if(nso.Dso.HasProperty("IEDType"))
				nso.Dso.SetPropertyValue("IEDType", nso.Dso.GetPropertyValue("IEDType"));

			// Hole Kernel-Referenz
			Guid nsoGUID = nso.GuidValue;
			// The GUID, kernel and structure type are captured before the import so that the node
			// can be looked up again afterwards by structure and GUID.
			IPCMKernel kernel=null;
			kernel = nso.Kernel;
			DataStructureType structure=nso.StructureType;
			
			// An empty name comes from a file without an IED element that has attributes, or from
			// a file that could not be read.
			if(iedName == "")
			{
				MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" +resourceManager.GetString("iedNameEmpty"),resourceManager.GetString("import"),MessageBoxButtons.OK,MessageBoxIcon.Hand);
				return false;
			}
			
			// For the data object structure the SCLImport tool is given the file, the IED name and
			// the node itself.
			if(nso.StructureType == DataStructureType.DataObjects)
			{
				// Hole Import-Tool
				ISCLImport importTool=null;
				importTool = (ISCLImport)nso.Kernel.GetToolDescriptorInstance("SCLImport");
				if(importTool == null)
				{
					MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" +resourceManager.GetString("sclImportToolNotFound"),resourceManager.GetString("import"),MessageBoxButtons.OK,MessageBoxIcon.Hand);
					return false;
				}
				//Importiere für das angewählte IED
				try
				{
					importTool.Import(sclFileName,iedName,nso);
				}
				catch(Exception ex)
				{
					MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + DRAVEVIO.PCM.ObjectTypes.FI.REU.Helper.GetInnerErrors(ex),resourceManager.GetString("import"),MessageBoxButtons.OK,MessageBoxIcon.Hand);
					importSuccesfull = false;
				}
				
			}
			else if(nso.StructureType == DataStructureType.DataTypeTemplates)
			{
				// Builds SCLImportOptions by reflection from an assembly found by partial name and
				// calls ImportSCL(nso, file, options) late-bound. Any failure before that call,
				// such as a missing assembly (LoadWithPartialName returns null), a missing type or
				// a missing enum member, lands in the outer catch and falls back to the
				// two-argument ImportSCL below.
				try
				{
					object sclImportOptions = null;
					// Fehler wird beim 61850 auch durch ein Messagebox angezeigt.
					object importTypeUpdate = null;
					object objectTypeHandlingUse = null;
					object TechKeyDesignationUse = null;
					

					System.Reflection.Assembly sclHandlerCommonAsm = System.Reflection.Assembly.LoadWithPartialName("DRAVEVIO.PCM.SCLHandlerCommon");
					
					// ImportType
					Type importType = sclHandlerCommonAsm.GetType("DRAVEVIO.PCM.SCLHandlerCommon.enumImportType");

					// ObjectTypeHandling
					Type objectTypeHandling = sclHandlerCommonAsm.GetType("DRAVEVIO.PCM.SCLHandlerCommon.enumObjectTypeHandling");

					// TechKeyDesignation
					Type techKeyDesignation = sclHandlerCommonAsm.GetType("DRAVEVIO.PCM.SCLHandlerCommon.enumTechKeyDesignation");
					
					if (importType.IsEnum)
					{
						// Enum members are static fields, so GetValue ignores its argument and
						// yields the boxed enum member.
						importTypeUpdate = importType.GetField("Update").GetValue("Update");
					}
					if (objectTypeHandling.IsEnum)
					{
						objectTypeHandlingUse = objectTypeHandling.GetField("DontImportUnknown").GetValue("DontImportUnknown");
					}
					if (techKeyDesignation.IsEnum)
					{
						TechKeyDesignationUse = techKeyDesignation.GetField("UseSCLNames").GetValue("UseSCLNames");
					}
					// public SCLImportOptions(enumImportType importType,enumTechKeyDesignation techKeyDesignationHandling,enumObjectTypeHandling objectTypeHandling,FileInfo logFile=null,Bool verbose=False,Bool onlyFileTreatment=False)
					object[] args = {importTypeUpdate, TechKeyDesignationUse, objectTypeHandlingUse, null, false, true};
					
					// The argument order must match the constructor named in the comment above:
					// import type, tech key designation, object type handling, no log file,
					// verbose false and onlyFileTreatment true. This order differs from the order
					// in which the values are read above.
					sclImportOptions = sclHandlerCommonAsm.CreateInstance("DRAVEVIO.PCM.SCLHandlerCommon.SCLImportOptions",true,System.Reflection.BindingFlags.Default,null,args,null,null);
					
					object sclHandler=nso.Kernel.GetToolDescriptorInstance("SCLHandler");
					if(sclHandler == null)
					{
						MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + resourceManager.GetString("sclHandlerNotFound"),resourceManager.GetString("import"),MessageBoxButtons.OK,MessageBoxIcon.Hand);
						return false;
					}
					try
					{ 
						// This changes the process-wide current directory, and the change stays in
						// effect after the method returns.
						System.IO.Directory.SetCurrentDirectory(System.AppDomain.CurrentDomain.BaseDirectory);
						// Exceptions thrown inside ImportSCL arrive wrapped in a
						// TargetInvocationException, and GetInnerErrors lists both the wrapper's
						// message and the inner one.
						sclHandler.GetType().InvokeMember("ImportSCL", System.Reflection.BindingFlags.InvokeMethod, null, sclHandler,new Object[]{nso,sclFileName,sclImportOptions});
					}
					catch(Exception ex)
					{
						MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + DRAVEVIO.PCM.ObjectTypes.FI.REU.Helper.GetInnerErrors(ex),resourceManager.GetString("import"),MessageBoxButtons.OK,MessageBoxIcon.Hand);
						importSuccesfull = false;
						// A failed late-bound import returns at once; it neither falls back to the
						// other handler call nor updates IEDType.
						return false;
					}
					// Reached only when the late-bound call completed, which skips the fallback
					// below.
					importe61850 = true;
				}
				catch
				{
					// Any reflection failure selects the fallback path rather than aborting the
					// import.
					importe61850 = false;
				}

				if(!(importe61850))
				{
					IPCMSCLHandler sclHandler=(IPCMSCLHandler)nso.Kernel.GetToolDescriptorInstance("SCLHandler");
					if(sclHandler == null)
					{
						MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + resourceManager.GetString("sclHandlerNotFound"),resourceManager.GetString("import"),MessageBoxButtons.OK,MessageBoxIcon.Hand);
						return false;
					}
					
					try 
					{
						System.IO.Directory.SetCurrentDirectory(System.AppDomain.CurrentDomain.BaseDirectory);
						sclHandler.ImportSCL(nso,sclFileName);
					}
					catch(Exception ex)
					{
						MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + DRAVEVIO.PCM.ObjectTypes.FI.REU.Helper.GetInnerErrors(ex),resourceManager.GetString("import"),MessageBoxButtons.OK,MessageBoxIcon.Hand);
						importSuccesfull = false;
					}
				}
			}
			// A missing reloaded node or data object ends with false, even though the import
			// itself succeeded.
			if(importSuccesfull)
			{
				//Load persistent object (because the reference to NSO could be lost...)
				IPCMNavigatorStructureObject persNSO=kernel.Navigator.GetStructure(structure).GetObject(nsoGUID);
				if(persNSO == null)
				{
					new PCMToolException(resourceManager.GetString("incompleteNso"), Category.Debug);
					return false;
				}
				if(persNSO.Dso == null)
				{
					new PCMToolException(resourceManager.GetString("incompleteNso"), Category.Debug);
					return false;
				}
				// Hole die IED-Art aus der Eigenschaft SCLIedType
				object iedType = null;
				// The IED type comes from the SCLIedType property when the node has one, otherwise
				// from the type attribute of the file's first IED element.
				if(persNSO.Dso.HasProperty("SCLIedType"))
				{
					iedType = persNSO.Dso.GetPropertyValue("SCLIedType");
				}
				else
				{
					iedType =GetIEDTypeFromSCL(sclFileName);
				}
				// Lese in der Aufzählung REUType die entsprechende REU-Art,
				// wird dem IED der Art zugewiesen
				object reuType = null;
				bool reuTypeFound = false;
				// The IED type is matched case-insensitively against the names of REUType, and the
				// first match is used. For example, "abc" would select a member named ABC. A
				// missing type reads as "", which matches none.
				string[] iedTypes = System.Enum.GetNames(typeof(REU610.REUType));
				for(int i=0;i<iedTypes.Length;i++)
				{
					string chkType = iedTypes[i];
					if(chkType.ToUpper().Equals(Convert.ToString(iedType).ToUpper()))
					{
						reuType = Enum.Parse(typeof(REU610.REUType),chkType,true);
						reuTypeFound = true;
						break;
					}
				}
				if(reuTypeFound)
				{
					// Weise das Attribut IEDType den Wert REU-Type zu
					persNSO.Dso.SetPropertyValue("IEDType", reuType);
				}
				else
				{
					// When no member matches, IEDType stays as it was and the method still returns
					// true.
					new PCMToolException(resourceManager.GetString("sclIedTypeNotValid")+ ": " + Convert.ToString(iedType), Category.Fatal);
				}
			}
			return importSuccesfull;
		}

		/// <summary>
		/// Hole den IED-Namen
		/// </summary>
		/// <param name="filePath">Dateipfad der Import-Datei</param>
		/// <returns>Liefert den IED-Namen</returns>
		private string GetIEDNameFromSCL(string filePath)
		{
			// Takes the name attribute of the first IED element that has attributes; end tags
			// share the local name but have no attributes, so they are skipped. External resources
			// are not resolved, and read errors are swallowed, leaving the name empty unless one
			// was already found.
			System.Xml.XmlTextReader textReader = new System.Xml.XmlTextReader(filePath);
			textReader.XmlResolver = null;
			string iedName="";
			try
			{
				while (textReader.Read())
				{
					if(textReader.LocalName == "IED")
					{
						if(textReader.HasAttributes)
						{
							iedName = textReader.GetAttribute("name");
							break;
						}
					}
				}
			}
			catch
			{
			}

			textReader.Close();
			return iedName;
		}
		/// <summary>
		/// Hole den IED-Typ
		/// </summary>
		/// <param name="filePath">Dateipfad der Import-Datei</param>
		/// <returns>Liefert die IED-Art</returns>
		private string GetIEDTypeFromSCL(string filePath)
		{
			// Works like GetIEDNameFromSCL but returns the type attribute of that same first IED
			// element with attributes.
			System.Xml.XmlTextReader textReader = new System.Xml.XmlTextReader(filePath);
			textReader.XmlResolver = null;
			string iedType="";
			try
			{
				while (textReader.Read())
				{
					if(textReader.LocalName == "IED")
					{
						if(textReader.HasAttributes)
						{
							iedType = textReader.GetAttribute("type");
							break;
						}
					}
				}
			}
			catch
			{
			}

			textReader.Close();
			return iedType;
		}

		/// <summary>
		/// Suche auf verschiedene Arten nach dem Protocol-Namen. Diese Methode muss
		/// spezifiziert werden für jedes einzelne OT!
		/// </summary>
		/// <param name="nso">Um das Protocol zu finden wird ein NSO benötigt.
		/// Dieses wird rekursiv nach oben durchlaufen, bis das OT gefunden ist.</param>
		/// <returns>Protocol</returns> 
		private string GetProtocol(IPCMNavigatorStructureObject nso)
		{
			// The protocol is read from the data object structure. When another structure is
			// active, the node for the same data object is looked up there, and "" is returned if
			// the object is not part of it or the lookup throws.
			bool protFound = false;
			IPCMNavigatorStructureObject nsoTemp=null;
			string sProtOfNso="";
			if(!nso.Kernel.Navigator.ActiveStructure.Equals(DataStructureType.DataObjects))
			{
				// Kann je nach struktur nicht ausgewählt werden, dann manuell suchen (except von Parameter)
				IPCMNavigatorStructure[] structures=nso.Kernel.Navigator.GetStructures();
				IPCMNavigatorStructure parStruct=null;
				foreach(IPCMNavigatorStructure struc in structures)
				{
					if(struc.StructureType.Equals(DataStructureType.DataObjects))
					{
						parStruct = struc;
						break;
					}
				}
				try
				{
					if(((DataStructureObject)nso.Dso).DataStructureTypeCollection.Contains(DataStructureType.DataObjects))
						nsoTemp=parStruct.GetObject(nso.Dso);	// Dieses NSO enthält die Parameterattribute...
					else
						return "";
				}
				catch
				{
					return"";
				}
			}
			else
				nsoTemp=nso;
			// Walks from the node up through its parents and stops at the first node with
			// ProtocolName, at a null parent or at the project root, which is itself never
			// checked. If no node has the property, the result is "".
			while(!(nsoTemp == null||nsoTemp.Dso.DataStructureObjectType.Equals(DataStructureObjectType.ProjectRoot)||protFound))
			{
				if(nsoTemp.Dso.HasProperty("ProtocolName"))
				{
					sProtOfNso = (string)nsoTemp.Dso.GetPropertyValue("ProtocolName");
					protFound = true;
				}
				nsoTemp = nsoTemp.GetParent();
			}
			return sProtOfNso;
		}


		/// <summary>
		/// Returns the assembly's folder. When that folder's parent is named PCMFrame (any case),
		/// it returns the parent of PCMFrame instead: for an assembly in a\PCMFrame\bin the root is
		/// a.
		/// </summary>
		private string GetConPackRootDirectory()
		{
			string conpackRoot="";
			conpackRoot=System.IO.Path.GetDirectoryName(GetType().Assembly.Location);	
			if(String.Compare(System.IO.Directory.GetParent(conpackRoot).Name,"PCMFrame",true) == 0)//development environ.
				conpackRoot=System.IO.Directory.GetParent(conpackRoot).Parent.FullName;
			return conpackRoot;
		}

		/// <summary>
		/// Holt die von diesem Tool unterstuetze SCL-Shema-Version
		/// </summary>
		/// <returns></returns>
		private string GetSupportedSCLShemaVersion()
		{
			// Both branches return 2003, so the result does not depend on the PCMFrame check.
			string dllPath="";
			dllPath=System.IO.Path.GetDirectoryName(GetType().Assembly.Location);	
			if(System.String.Compare(System.IO.Directory.GetParent(dllPath).Name,"PCMFrame",true) == 0)
				return "2003";//Development environment
			else
				return "2003";
		}
	}
}
