using System;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Collections;
using System.Windows.Forms;
using System.Resources;

using DRAVEVIO.PCM;
using DRAVEVIO.PCM.ObjectTypes.FI;
using DRAVEVIO.PCM.ObjectTypes.FI.REU;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;

namespace DRAVEVIO.PCM.ObjectTypes.FI.REU
{
	/// <summary>
	/// This class provides import and export functionality for cid (SCL, IEC 61850) files. 
	/// </summary>
	public class Import
	{
		private const string PATH_COMMUNICATION_DESCRIPTION = "Communication";
		private const string PATH_SYSTEMFUNCTION_DESCRIPTION = "System Functions";
		public const string APPLICATION_FUNCTIONS_PROPERTY = "ApplicationFunctions";
		public const string FI_OBJECTTYPE_PROPERTY_TABLE = "FiObjectType";

		private const string SCL_VERSION = "2.0";
		private const string PATH_PARAMETER_DESCRIPTION = "Parameters";

        public const string PARAMETER_DESCRIPTIONS_PROPERTY = "ParameterDescriptionFiles";

		private string protocolName = "";

		private OpenFileDialog openDlg = new OpenFileDialog();
		private ResourceManager resourceManager;

		public Import()
		{
			resourceManager = new ResourceManager("REU610.Dyn_FIObjectTypeCommon", Assembly.GetExecutingAssembly());
		}

		/// <summary>
		/// This method reads an SCL file an imports it into the system. 
		/// </summary>
		public void ImportConfiguration(IPCMNavigatorStructureObject nso)
		{
			ArrayList applicationFunctionsArray = new ArrayList();
			ArrayList systemFunctionsArray = new ArrayList();
			string projectDesignationKeysPath = "";
			string iedType = "";
			string iedRevision = "";

            protocolName = GetProtocol(nso);

            try
            {
                iedType = nso.Dso.GetPropertyValue("IEDType").ToString();
                iedRevision = nso.Dso.GetPropertyValue("Revision" + iedType).ToString();
            }
            catch (Exception exception)
            {
                MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + Helper.GetInnerErrors(exception),
                    resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            if (protocolName.StartsWith("IEC61850"))
            {
                openDlg.Title = resourceManager.GetString("import");
                openDlg.RestoreDirectory = true;
                openDlg.FilterIndex = 0;
                openDlg.DefaultExt = "cid";
                openDlg.Filter = "SPAZC 40x configuration (*.cid)|*.cid";

                if (openDlg.ShowDialog() == DialogResult.OK)
                {
                    if (!Path.GetExtension(openDlg.FileName).ToUpperInvariant().Equals(".CID"))
                    {
                        MessageBox.Show(resourceManager.GetString("selectedFileNotValid") + "\n\n" + openDlg.FileName,
                            resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        // open *.cid file and extract the IED names to present to the user 
                        string iedName = "";
                        iedName = GetIEDNameFromSCL(openDlg.FileName);

                        ImportFile(nso, iedName, openDlg.FileName);
                    }
                }
            }
            else
            {
                projectDesignationKeysPath = Path.Combine(Path.Combine(GetConPackRootDirectory(), @PATH_COMMUNICATION_DESCRIPTION),
                    @protocolName);
                projectDesignationKeysPath = Path.Combine(projectDesignationKeysPath, iedType + "_" + iedRevision + ".cid");
                if (File.Exists(projectDesignationKeysPath))
                {
                    // open *.cid file and extract the IED names to present to the user 
                    string iedName = "";
                    iedName = GetIEDNameFromSCL(projectDesignationKeysPath);

                    ImportFile(nso, iedName, projectDesignationKeysPath);
                }
                else
                {
                    MessageBox.Show(resourceManager.GetString("selectedFileNotValid") + "\n\n" + projectDesignationKeysPath,
                        resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
		}

		/// <summary>
		/// This method exports the configuration of the IED by means of the SCL handler.
		/// </summary>
		public bool ExportFile(IPCMNavigatorStructureObject nso)
		{
			bool b_OK = true;
			IPCMSCLHandler engHandler = (IPCMSCLHandler)nso.Kernel.GetToolDescriptorInstance("SCLHandler");
			if (engHandler == null)
			{
				MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + resourceManager.GetString("sclHandlerNotFound"),
					resourceManager.GetString("export"), MessageBoxButtons.OK, MessageBoxIcon.Error);

				return false;
			}
			try
			{
				engHandler.ExportSCL(nso);
			}
			catch (Exception e)
			{
				MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + Helper.GetInnerErrors(e),
					resourceManager.GetString("export"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				b_OK = false;
			}
			return b_OK;
		}

		/// <summary>
		/// This method imports a SCL file into the system. 
		/// At this point it is known that only a single IED resides in the SCL file.
		/// </summary>
		private bool ImportFile(IPCMNavigatorStructureObject nso, string iedName, string sclFileName)
		{
			bool b_OK = true;
			bool importSuccessful = false;

			if (nso.Dso.HasProperty("IEDType"))
			{
				//this block is necessary to for the tests to succeed because they use a simple string
				// "InternalKeyDesignations" in stead of the enum "enumTechKeyDesignation.UseInternalKeyDesignations"(or any other comparable stuff)
				// for the import processing. The preceding cast of this property(which is of typ System.String) to this enum and the ulterior usage of such an enum
				// instance in the CIMIF.exe lead to an exception and prevents all tests to succeed
				nso.Dso.SetPropertyValue("IEDType", nso.Dso.GetPropertyValue("IEDType"));
			}
			Guid guid = nso.GuidValue;
			IPCMKernel kernel = nso.Kernel;
			DataStructureType structureType = nso.StructureType;

			if (iedName == "")
			{
				MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + resourceManager.GetString("iedNameEmpty"),
					resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			if (nso.StructureType == DataStructureType.Documentation)
			{
				ISCLImport imp = (ISCLImport)nso.Kernel.GetToolDescriptorInstance("SCLImport");
				if (imp == null)
				{
					MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + resourceManager.GetString("sclImportToolNotFound"),
						resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				
					return false;
				}
				try
				{
					imp.Import(sclFileName, iedName, nso);
				}
				catch (Exception e)
				{
					MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + Helper.GetInnerErrors(e),
						resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					b_OK = false;
				}
			}
			else if (nso.StructureType == DataStructureType.Engineering)
			{
				//try to use the new SCL import interface - hack since the SCLHandlerCommon is outside
				//the ProductConfigProject.sln and therefore ObjectTypes project. She incompatibility changes of
				//the SCLHandler 2.0 will be implemented later. As for now, use SCLHandler 2 since
				//of missing SPA PT 17138 fix in SCLHandler 1
				try
				{
					object importType = null;
					object objectTypeHandling = null;
					object techKeyDesignation = null;
					object sourceObjectDescription = null;
					object overwriteManualChanges = null;
					Assembly assemblyA = Assembly.LoadWithPartialName("DRAVEVIO.PCM.SCLHandlerCommon");
					Type stImportType = assemblyA.GetType("DRAVEVIO.PCM.SCLHandlerCommon.enumImportType");
					Type stObjTyp = assemblyA.GetType("DRAVEVIO.PCM.SCLHandlerCommon.enumObjectTypeHandling");
					Type stUkeName = assemblyA.GetType("DRAVEVIO.PCM.SCLHandlerCommon.enumTechKeyDesignation");

					if(stImportType.IsEnum)  importType = stImportType.GetField("Update").GetValue("Update");
					if(stObjTyp.IsEnum)  objectTypeHandling = stObjTyp.GetField("DontImportUnknown").GetValue("DontImportUnknown");
					if(stUkeName.IsEnum)  techKeyDesignation = stUkeName.GetField("UseSCLNames").GetValue("UseSCLNames");
					// three last arguments are the source object name, overwriting manual changes on index 4 and not deleting lost objects on index 5
					object[] args = new object[6] {importType, techKeyDesignation, objectTypeHandling, null, false, true};
					
					object intf = assemblyA.CreateInstance("DRAVEVIO.PCM.SCLHandlerCommon.SCLImportOptions",
						true, BindingFlags.Default, null,
						args, null, null);
				
					object handler = nso.Kernel.GetToolDescriptorInstance("SCLHandler");
					if (handler == null)
					{
						MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + resourceManager.GetString("sclHandlerNotFound"),
							resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				
						return false;
					}
					
					try
					{
						Directory.SetCurrentDirectory( AppDomain.CurrentDomain.BaseDirectory );
						handler.GetType().InvokeMember("ImportSCL",BindingFlags.InvokeMethod, 
							null,
							handler,new object[]{nso, sclFileName, intf});
					}
					catch (Exception e)
					{
						MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + 
							Helper.GetInnerErrors(e),
							resourceManager.GetString("import"), 
							MessageBoxButtons.OK, MessageBoxIcon.Error);
						b_OK = false;
						return false;
					}
					importSuccessful = true;
				}
				catch
				{
					importSuccessful = false;
				}

				if (!importSuccessful)
				{
					IPCMSCLHandler engHandler = (IPCMSCLHandler)nso.Kernel.GetToolDescriptorInstance("SCLHandler");
					if (engHandler == null)
					{
						MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + resourceManager.GetString("sclHandlerNotFound"),
							resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				
						return false;
					}
					try
					{
						Directory.SetCurrentDirectory( AppDomain.CurrentDomain.BaseDirectory );
						engHandler.ImportSCL(nso, sclFileName);
					}
					catch (Exception e)
					{
						MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + Helper.GetInnerErrors(e),
							resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
						b_OK = false;
					}
				}
			}
			if (b_OK)
			{
				IPCMNavigatorStructureObject nsoFlive;
				
				// Check if imported configuration need to set back some property:
				nsoFlive = kernel.Navigator.GetStructure(structureType)
					.GetObject(guid);
                
				if(nsoFlive == null)
				{
					new PCMToolException(resourceManager.GetString("incompleteNso"), Category.Error);
					return false;
				}
				
				// check that DSO's are present
				if(nsoFlive.Dso == null)
				{
					new PCMToolException(resourceManager.GetString("incompleteNso"), Category.Error);
					return false;
				}

				// Find the SCLIedType in the imported parameter which must exit.
				// This is important for finding the right parameter descriptions
				
				object sclIedType = null;

				if (nsoFlive.Dso.HasProperty("SCLIedType"))
					sclIedType = nsoFlive.Dso.GetPropertyValue("SCLIedType");
				else
					sclIedType = GetIEDTypeFromSCL(sclFileName);

				// Check we have a valid ied type
				object iedType = null;

				bool iedTypeOk = false;
				foreach (string enumValue in Enum.GetNames(typeof(REU610.REUType))) 
				{   
					// Try compare IEDConfig file value against enum string
					if (enumValue.ToUpper().Equals(Convert.ToString(sclIedType).ToUpper()))
					{
						// ok
						iedType = Enum.Parse(typeof(REU610.REUType), enumValue, true);
						iedTypeOk = true;
						break;
					}
				}
				if (iedTypeOk)
				{
					// "Backdoor" setting of readonly property
                    nsoFlive.Dso.SetPropertyValue("IEDType", iedType);
				}
				else
				{
					new PCMToolException(resourceManager.GetString("sclIedTypeNotValid") + ": " + Convert.ToString(sclIedType), Category.Engineering);
				}
			}
			return b_OK;
		}
		
		/// <summary>
		/// Retrieves the protocol name from DSO of the currently active IED
		/// </summary>
		/// <param name="nso">Handle to calling structure object</param>
		/// <returns>the ProtocolName property within the DSO of the currently active IED</returns>
		private string GetProtocol(IPCMNavigatorStructureObject nso)
		{
			bool b_FoundIED = false;
			IPCMNavigatorStructureObject nsoTop = null;
			string ProtocolName = "";
            IPCMNavigatorStructure[] structures;
            IPCMNavigatorStructure engineeringStructure = null;
            ICollection dataStructureTypeCollection = null;


			// Find top structure, if the structure is not active at the current moment

			// the following is a HACK!!! 
			// to get round AhbFiObjectType which will fail with this tool which navigates only in system struture
			if( !nso.Kernel.Navigator.ActiveStructure.Equals( DataStructureType.Documentation ) )
			{
				structures = nso.Kernel.Navigator.GetStructures();
				foreach (IPCMNavigatorStructure structure in structures)
					if (structure.StructureType.Equals(DataStructureType.Documentation))
					{
						engineeringStructure = structure;
						break;
					}
				try
				{
					dataStructureTypeCollection = ((DataStructureObject)nso.Dso).DataStructureTypeCollection;
					if (((ArrayList)dataStructureTypeCollection).Contains(DataStructureType.Documentation))
						nsoTop = engineeringStructure.GetObject(nso.Dso);
					else
						return "";
					
				}
				catch
				{
					return "";
				}
			}
			else
				nsoTop = nso;


			while (b_FoundIED == false)
			{
				if (nsoTop == null)
				{
					break;
				}
				if (nsoTop.Dso.DataStructureObjectType.Equals(DataStructureObjectType.Custom))
				{
					break;
				}

				if (nsoTop.Dso.HasProperty("ProtocolName"))
				{
					ProtocolName = (string)nsoTop.Dso.GetPropertyValue("ProtocolName");
					b_FoundIED = true;
				}
				nsoTop = nsoTop.GetParent();
			}
			return ProtocolName;
		}

		/// <summary>
		/// Verifies that a given file is a valid SCL file and extracts the
		/// IED name of the first IED found within the SCL file.
		/// </summary>
		/// <param name="filePath">Full path of the SCL file</param>
		/// <returns>IED name as extracted from the SCL file</returns>
		private string GetIEDNameFromSCL(string filePath)
		{
			XmlTextReader reader = new XmlTextReader(filePath);
			reader.XmlResolver = null;
			string IEDName = "";
			try
			{
				while (reader.Read())
				{
					if (reader.LocalName == "IED")
					{
						//don't try to own reader, will read in ImportFiles..
						if (reader.HasAttributes)
						{
							IEDName = reader.GetAttribute("name");
							break;
						}
					}
				}
			}
			catch
			{
				// File was not an SCL file - do nothing.
			}
			reader.Close();
			return IEDName;
		}

		/// <summary>
		/// Extracts the
		/// IED type of the first IED found within the SCL file.
		/// </summary>
		/// <param name="filePath">Full path of the SCL file</param>
		/// <returns>IED type as extracted from the SCL file</returns>
		private string GetIEDTypeFromSCL(string filePath)
		{
			XmlTextReader reader = new XmlTextReader(filePath);
			reader.XmlResolver = null;
			string IEDType = "";
			try
			{
				while (reader.Read())
				{
					if (reader.LocalName == "IED")
					{
						//don't try to own reader, will read in ImportFiles..
						if ((reader.HasAttributes))
						{
							IEDType = reader.GetAttribute("type");
							break;
						}
					}
				}
			}
			catch
			{
				// File was not an SCL file - do nothing.
			}
			reader.Close();
			return IEDType;
		}

		/// <summary>
		/// This method retrieves the directory in which the PCM databases etc. are located.
		/// </summary>
		private string GetConPackRootDirectory()
		{
			string conPackRootDirectory = "";

			conPackRootDirectory = Path.GetDirectoryName( this.GetType().Assembly.Location );
			if (string.Compare(Directory.GetParent( conPackRootDirectory ).Name,"PCMFrame",true) == 0)
			{
				// in CPP this file is deployed into "\FI"
					conPackRootDirectory = Directory.GetParent( conPackRootDirectory ).Parent.FullName ;
			}
			return conPackRootDirectory;
		}



		private string GetSupportedSCLShemaVersion()
		{
			string sclVersion = "";

			sclVersion = Path.GetDirectoryName( this.GetType().Assembly.Location );
			if (string.Compare(Directory.GetParent( sclVersion ).Name,"PCMFrame",true) == 0)
			{
				// CPP version
				return "2003";
			}
			else
			{
				//RAN
				return "2003";
			}
		}
	}
}
