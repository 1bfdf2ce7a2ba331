/*
 * Describes a protection relay device type to the host tool. It supplies the type's caption, icon,
 * group, accepted parents, object tools and verbs, answers structure hooks, and creates the
 * parameter, disturbance recording, signal monitoring and IEDUM dispatchers and the configuration
 * wizard. Parameter and menu data come from two files: a description file named
 * FunctionID_FunctionRevision.xml and a .resources file with the same base name. The .resources
 * file is looked up in a Language Support\<language>\<standard> folder, falling back to EN and
 * then IEC. Until Initialize or ObjectCreate stores the kernel, ObjectTools returns null, and
 * GetLanguage and GetStandard fall back to EN and IEC. GetMenu also fills activeGroupsReturned as
 * a side effect, and GetActiveSettingGroupParameters in the partial class reads that table.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Resources;
using System.Reflection;
using System.IO;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml;

using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes ;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.ObjectTypes;
using DRAVEVIO.PCM.ObjectTypes.FI.REU;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.DRCON;
using DRAVEVIO.PCM.Utility.Logging;

using DRAVEVIO.FI.ConfigurationWizardAvanti;
using DRAVEVIO.FI.ParameterDispatcher;

using DRAVEVIO.PCM.PCMInterfaces.Communication;


namespace DRAVEVIO.PCM.ObjectTypes.FI
{
	public partial class REU610 : GlobalizedObject, DRAVEVIO.PCM.PCMInterfaces.IPCMObjectType, DRAVEVIO.PCM.PCMInterfaces.IPCMStructureHooks, DRAVEVIO.PCM.PCMInterfaces.Tools.PST.IPCMParameterDispatcherBroker
			, DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IPCMParameterTypeDataBroker, DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IPCMParameterTypeDataInterfaceVersionBroker, DRAVEVIO.PCM.PCMConfigurationWizard.IPCMConfigurationWizardBroker, DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces.IPCMDRDispatcherBroker
			, DRAVEVIO.PCM.PCMInterfaces.Communication.IPCMCommunicationMode, DRAVEVIO.PCM.PCMInterfaces.Tools.IPCMDocumentViewer, IDisposable
			, IPCMObjectAccess, IPCMParameterForCommunicationBroker, DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.IPCMSignalMonitoringDispatcherBroker, DRAVEVIO.PCM.PCMInterfaces.Tools.PST.IPCMParameterDispatcherInterfaceVersionBroker
			, DRAVEVIO.PCM.ObjectTypes.IPCMLanguageMappingBroker, IPCMMenuForCommunicationBroker, DRAVEVIO.PCM.ObjectTypes.IPCMGetLanguageMappedParameterDataBroker, DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM.IIEDUMDispatcherBroker
	{

		/// <summary>
		/// Holds the plug-in's own strings, such as the description, verb captions and error texts.
		/// It is static, so every instance shares it, and so does LocalizableCategoryAttribute; the
		/// constructor also passes it to the base class.
		/// </summary>
		private static System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("REU610.Dyn_REU610", System.Reflection.Assembly.GetExecutingAssembly());

		/// <summary>
		/// Constructor. 
		/// </summary>
		public REU610() : base(REU610.resourceManager)
		{
		}

		/// <summary>
		/// Stores the kernel in the shared field. ObjectTools reads its navigator, and GetLanguage
		/// and GetStandard ask it for the user management tool. ObjectCreate can replace the stored
		/// kernel later.
		/// </summary>
		public void Initialize(IPCMKernel ker)
		{
			kernel = ker;
		}

		[Browsable(false)]
		public string [] DataServers
		{
			get
			{
				// Returns null, so this type names no data servers.
				return null;
			}
		}

		/// <summary>
		/// Tool descriptor that has the field of description.
		/// </summary>

		[LocalizableCategory("Appearance")]
		public string Description
		{
			get
			{
				// Read from the resources on every get; ResourceManager.GetString gives null when
				// the key is missing.
				return resourceManager.GetString("description");
			}
		}

		[Browsable(false)]
		public bool Visible
		{ 
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Technical type name fot the IED product.
		/// </summary>
		[LocalizableCategory("Appearance")]
		public string Caption
		{
			get
			{
				// The caption shown to users contains a space, while Name returns the form without
				// the space.
				return "REU 610";
			}
		}

		/// <summary>
		/// Returns the PropertyDescriptorCollection.
		/// </summary>
		public System.ComponentModel.PropertyDescriptorCollection GetProperties(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso)
		{
			// Ignores nso and asks the base class for the descriptors on every call; the result is
			// also kept in the properties field, replacing whatever was there.
			properties = base.GetProperties();
			return this.properties;
		}

		/// <summary>
		/// Creates and returns the verb collection for this structure object type.
		/// </summary>
		/// <returns>
		/// Returns the verb collection for this object type.
		/// </returns>
		public PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso)
		{

			// Product ID decides the result. For the two IDs checked below, the list holds a
			// hidden generate verb, a visible wizard verb and a hidden WizardImport verb; in a
			// NoDefinedType structure the generate verb is then removed. Any other product gets the
			// visible generate verb. Every list ends with the visible export verb.
			PCMVerbCollection pvc = new PCMVerbCollection();
			PCMVerb verb = new PCMVerb(resourceManager.GetString("generateConfiguration"));
			verb.Click += new PCMVerbEventHandler(this.import_Click);

			// For these products the verb is only hidden, not removed, so it stays in the list
			// unless the NoDefinedType check below removes it.
			if(nso.Kernel.ProductID == "PCM600" || nso.Kernel.ProductID == "PCMFRAME")
				verb.Visible = false;
			
			pvc.Add(verb);

			
			if(nso.Kernel.ProductID == "PCM600" || nso.Kernel.ProductID == "PCMFRAME")
			{
				PCMVerb config = new PCMVerb(resourceManager.GetString("configurationWizard"));
				config.Click += new PCMVerbEventHandler(this.wizard_Click);
			
				pvc.Add(config);

				// Hidden verb that runs the same import_Click handler as the generate verb; its
				// caption is a fixed literal rather than a resource string.
				PCMVerb hook = new PCMVerb("WizardImport");
				hook.Click += new PCMVerbEventHandler(this.import_Click);
				hook.Visible = false;

				pvc.Add(hook);

				// Runs only inside the product branch, after the generate verb was added, so
				// Remove always finds it here.
				if(nso.StructureType == DataStructureType.NoDefinedType)
					pvc.Remove(verb);
			}

			// Every list then ends with the visible export verb.
			PCMVerb export = new PCMVerb(resourceManager.GetString("exportConfiguration"));
			export.Click += new PCMVerbEventHandler(this.export_Click);
			pvc.Add(export);

			return pvc;
		}

		/// <summary>
		/// Tool descriptor that has the field of name.
		/// </summary>
		[Browsable(false)]
		public string Name
		{
			get
			{
				return "REU610";;
			}
		}

        /// <summary>
        /// The name of the tools are stored in ObjectTools property.
		/// </summary>
        [Browsable(false), PCMPropertyAppendContent(true)]   
        public string[] ObjectTools
        {
			get
			{
				// Chooses the tool names from the active structure's type. Without a kernel, or
				// for any structure type other than the two below, the result is null.
				if (kernel != null)
				{
					if (kernel.Navigator.ActiveStructure.StructureType == DataStructureType.NoDefinedType)
					{
						// In a NoDefinedType structure only one tool is offered.
						string[] tools = { "LNWizard" };
						return tools;
					}
					else if (kernel.Navigator.ActiveStructure.StructureType == DataStructureType.PST)
					{
						// In a PST structure four tools are offered. The names are literal strings
						// and one of them contains a space, so they must be kept character for
						// character.
						string[] tools = { "PST", "DRHToolPCM600", "Signal Monitoring","IedUmConfigurationTool"};
						return tools;
					}
					else
						return null;
				}
				else
					return null;
			}
        }
		       
		/// <summary>
		/// Determines the type of the object.
		/// </summary>
		[Browsable(false)]
		public DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType Type
		{
			get
			{
				// Always Device. GetParentIEDNso stops its upward walk at objects of this type.
				return DataStructureObjectType.Device;
			}
		}
		/// <summary>
		/// Gets the correct type name for the child object.
		/// </summary>
		/// <param name="nso">Select object in structure.</param>
		/// <returns>
		/// Returns the good type name for the possibly selected child.
		/// </returns>
		public string GetMemberObjectType(IPCMNavigatorStructureObject nso)
		{
			// Returns the same member type name whatever object is passed.
			return "IED";
		}

		/// <summary>
		/// This indicator may be used to disable parent control by host object type.
		/// </summary>
		[Browsable(false)]
		public bool ParentControlByTypeEnabled
		{
			get
			{
				// Both parent checks are switched on, so the host applies GetAcceptedParentsByType
				// and GetAcceptedParentsByName.
				return true;
			}
		}

		/// <summary>
		/// This indicator may be used to disable parent control by host object type name.
		/// </summary>
		[Browsable(false)]
		public bool ParentControlByNameEnabled
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// This is the group of an object tool
		/// </summary>
		[Browsable(false)]
		public string Group
		{
			get
			{ 
				// Group text comes from the resources, so it follows the plug-in's resource
				// culture.
				return resourceManager.GetString("group");
			}
		}
		/// <summary>
		/// This is the icon of an object tool
		/// </summary>
		[Browsable(false)]
		public Image Icon
		{
			get
			{				
				// Builds a new Image from the .ico file in the package root on every get.
				// Image.FromFile throws when the file is missing and keeps the file locked until
				// the returned image is disposed.
				string conPack = GetConPackRootDirectory();
				string fileName = Path.Combine(conPack, "REU610.ico");
				return Image.FromFile(fileName); 
			}
			
		}
		/// <summary>
		/// Gets the valid host structure object type.
		/// </summary>
		/// <param name="dst">Datastructure type.</param>
		/// <returns>
		/// Returns the good type name for the possibly selected host.
		/// </returns>
		public DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType[] GetAcceptedParentsByType(DRAVEVIO.PCM.Data.EnumTypes.DataStructureType dst)
		{
			// NoDefinedType structures accept three parent types and PST structures accept only
			// Bay; any other structure type gets null.
			if(dst.Equals(DRAVEVIO.PCM.Data.EnumTypes.DataStructureType.NoDefinedType))
			{
				return new DataStructureObjectType[3]{DataStructureObjectType.CommunicationEquipment, DataStructureObjectType.Subnetwork, DataStructureObjectType.Device};
			}	
			else if(dst.Equals(DRAVEVIO.PCM.Data.EnumTypes.DataStructureType.PST))
			{
				return new DataStructureObjectType[1]{DataStructureObjectType.Bay};
			}
			else
				return null;
		}

		/// <summary>
		/// Gets the valid name of the host object.
		/// </summary>
		/// <param name="dst">Datastructure type.</param>
		/// <returns>
		/// Returns the good name for the object that is supposed to be the possibly selected host.
		/// </returns>
		public string [] GetAcceptedParentsByName(DRAVEVIO.PCM.Data.EnumTypes.DataStructureType dst)
		{

			// The same five parent names are returned for every structure type, because dst is not
			// read.
			return new string[5]{"SPA Subnetwork", "IEC61850 Dongle", "IEC61850 Dongle 1.1.1", "IEC61850 IED GW", "Bay"};
		}
		

		/// <summary>
		/// Does something after object caption change requested by project explorer. 
		/// This function is for IPCMObjectType interface. 
		/// This function is currently not in use.
		/// </summary>
		/// <param name="selectedNso">The object that contains the property.</param> 		
		/// <param name="currentCaption">The property name.</param> 
		/// <param name="newCaption">The value the is about to be set.</param>
		public void ObjectCaptionChange(IPCMNavigatorStructureObject selectedNso, String currentCaption, String newCaption)
		{
			;
		}


		/// <summary>
		/// Does something after object property change requested by project explorer. 
		/// This function is for IPCMObjectType interface. 
		/// </summary>
		/// <param name="tableName">The name of the property table where the property belongs to.</param> 
		/// <param name="propertyName">The property name.</param> 
		/// <param name="oldPropertyValue">The old value of the property.</param>		
		/// <param name="newPropertyValue">The value the is about to be set.</param>
		/// <param name="selectedNso">The object that contains the property.</param> 
		public void PropertyChange(string tableName, String propertyName, Object oldPropertyValue, Object newPropertyValue, IPCMNavigatorStructureObject selectedNso)
		{
			// Only an IEDType change is handled. A value that is not yet an REUType, for example
			// the string "reu610", is matched case-insensitively against the enum names and
			// written back as REUType.REU610. An unmatched value gets an exception object and the
			// property's default. A value that is already typed is copied as text into SCLIedType.
			if(propertyName == "IEDType") 
			{
				if(newPropertyValue.GetType() != typeof(REU610.REUType))
				{
					object type = null;
					bool found = false;
					foreach(string s in Enum.GetNames(typeof(REU610.REUType)))
					{
						// Both sides are upper-cased, and Enum.Parse is called with ignoreCase
						// true, so any casing of a member name matches.
						if(s.ToUpper().Equals(newPropertyValue.ToString().ToUpper()))
						{
							type = Enum.Parse(typeof(REU610.REUType), s, true);
							found = true;
							break;//that will be enough
						}					
					}
					if(found)
					{
						// Writes the parsed enum value into the same property and table, replacing
						// the loosely typed value.
						selectedNso.Dso.SetPropertyValue(propertyName, tableName, type);
					}
					else
					{
						// The message is the value followed by two resource strings with no spaces
						// added here, so any spacing has to come from the resource texts.
						PCMToolException ile = new PCMToolException(newPropertyValue.ToString() + resourceManager.GetString("isNotValidPropertyFor")+ resourceManager.GetString("IEDType"), Utility.Logging.Category.Initialization);
						try
						{
							selectedNso.Dso.SetPropertyValue(propertyName, tableName, selectedNso.Dso.GetPropertySpec(propertyName).DefaultValue);
						}
						catch {}//if editing construction ph3 object not actuall selected
					}
				}
				else
				{
					// Copies the enum member name, such as REU610, into SCLIedType only when the
					// object has that property; this call passes no table name.
					if(selectedNso.Dso.HasProperty("SCLIedType"))
						selectedNso.Dso.SetPropertyValue("SCLIedType", newPropertyValue.ToString());
				}
			}
		}
		/// <summary>
		/// Does something before deleting an object.This function is for IPCMObjectType interface.
		/// </summary>
		/// <param name="parentNso">The Parent navigator structure object.</param> 
		/// <param name="sentencedToDeathNso">The object that is about to be deleted.</param> 
		/// <param name="phase">Apllication Cycle Phase BeforePersisted or After Persisted.</param> 
		public void ObjectDelete(IPCMNavigatorStructureObject parentNso, IPCMNavigatorStructureObject sentencedToDeathNso, HookPhase phase)
		{
		}

		/// <summary>
		/// Does something when a new object is created. This function is for IPCMObjectType interface.
		/// </summary>
		/// <param name="parentNso">The Parent navigator structure object.</param> 
		/// <param name="newNso">The created object that is already updated to the database.</param> 
		/// <param name="phase">Apllication Cycle Phase BeforePersisted or After Persisted.</param> 
		public void ObjectCreate(IPCMNavigatorStructureObject parentNso, IPCMNavigatorStructureObject newNso, HookPhase phase)
		{
			
			// Before the object is stored, the parent's kernel is captured. That lets ObjectTools
			// and the language and standard lookups work for an instance that never received
			// Initialize.
			if(phase == HookPhase.BeforePersisted)
			{
				kernel = parentNso.Kernel;
			}

			// After the object is stored, a newly created device gets the fixed SPA value 1. Any
			// failure while doing so is swallowed, so creation still goes through.
			if(phase == HookPhase.AfterPersisted)
			{
				try
				{
					if(newNso.Dso.HasProperty("PwdCloseSpaParamValue"))
					{
						//special topic for SPA addressing-The topic of SPA addressing in Substation Level SPA Communication should always be 1
						newNso.Dso.SetPropertyValue("PwdCloseSpaParamValue",1);
					}
				}
				catch
				{}//do nothing	
			}

		}
		/// <summary>
		/// Does something when a new object is copied. This function is for IPCMObjectType interface.
		/// </summary>
		/// <param name="sourceNso">The source navigator structure object.</param> 
		/// <param name="newParentNso">The Parent navigator structure object.</param> 
		/// <param name="newNso">The created object that is already updated to the database.</param> 
		/// <param name="phase">Apllication Cycle Phase BeforePersisted or AfterPersisted.</param> 
		public void ObjectCopy(IPCMNavigatorStructureObject sourceNso, IPCMNavigatorStructureObject newParentNso, IPCMNavigatorStructureObject newNso, HookPhase phase)
		{
		}

		/// <summary>
		/// Does something when a new object is moved. This function is for IPCMObjectType interface.
		/// </summary>
		/// <param name="toBeMovedNso">The object that is beign moved.</param> 
		/// <param name="sourceParentNso">The Parent navigator structure object.</param> 
		/// <param name="targetParentNso">The new parent navigator structure object.</param> 
		/// <param name="phase">Apllication Cycle Phase BeforePersisted or After Persisted.</param> 
		public void ObjectMove(IPCMNavigatorStructureObject toBeMovedNso, IPCMNavigatorStructureObject sourceParentNso, IPCMNavigatorStructureObject targetParentNso, HookPhase phase)
		{
		}
	

		/// <summary>
		/// Does something after an existing object is moved. This function is for IPCMObjectType interface.
		/// </summary>
		/// <param name="toBeMovedNso">The object that is beign moved.</param> 
		/// <param name="sourceParentNso">The Parent navigator structure object.</param> 
		/// <param name="targetParentNso">The new parent navigator structure object.</param> 
		/// <param name="phase">Apllication Cycle Phase BeforePersisted or After Persisted.</param> 
		public void ObjectInsert(IPCMNavigatorStructureObject toBeMovedNso, IPCMNavigatorStructureObject sourceParentNso, IPCMNavigatorStructureObject targetParentNso, HookPhase phase)
		{
		}


		/// <summary>
		/// Gets or sets the hardware configuration of the IEDType.
		/// </summary>
		[LocalizableCategory("Hardware")]
		public REU610.REUType IEDType
		{
			get
			{
				// Backed by reuType, whose default is the only member of REUType.
				return reuType;
			}
			set
			{
				reuType = value;
			}
		}

		/// <summary>
		/// Gets or sets the hardware revision of REU610.
		/// </summary>
		[LocalizableCategory("Hardware"), Browsable(true)]
		public REU610.REU610Revision RevisionREU610
		{
			get
			{
				return revisionREU610;
			}
			set
			{
				revisionREU610 = value;
			}
		}

		//--------End of PCMInterfaces ------------

		/// <summary>
		/// Sets the browsableAttribute Yes or No.
		/// </summary>
		private static void SetBrowsableAttribute(DRAVEVIO.PCM.Data.PropertySpec ps, bool yes)
		{
			for (int i=0; i<ps.Attributes.Length; i++)
			{
				if (ps.Attributes[i].GetType() == typeof(BrowsableAttribute))
				{
					ps.Attributes[i] = (yes ? BrowsableAttribute.Yes : BrowsableAttribute.No);
					return;
				}
			}
		}

	
		/// <summary>
		/// Returns the directory path of connectivity description files.
		/// </summary>
		private string GetDescriptionFileDirectory(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso)
		{
			// Returns <package root>\Parameters. nso is not read. If the root lookup throws, ""
			// comes back, and callers then combine "" with a bare file name, which gives a
			// relative path.
			string adr = "";
			string directory = "";
            
			try
			{
				adr = GetConPackRootDirectory();
				directory = Path.Combine(adr, "Parameters");
			}
			catch{}

			return directory;
		}

		/// <summary>
		/// Returns the Directory path of this tool.
		/// </summary>
		private string GetThisDescriptionFileDirectory()
		{
			string adr = "";
			string directory = "";
            
			try
			{
				// Goes two folders above the assembly's folder. For an assembly at
				// C:\Root\Host\Bin\x.dll, GetParent gives C:\Root\Host\Bin, the two Parent steps
				// give C:\Root, and the result is C:\Root\Parameters. Any failure returns "".
				adr =  this.GetType().Assembly.Location.ToString();
				adr = Directory.GetParent(adr).Parent.Parent.FullName;
				directory = Path.Combine(adr, "Parameters");
			}
			catch{}

			return directory;
		}

		/// <summary>
		/// Returns the first parent IPCMNavigatorStructureObject with IED type.
		/// </summary>
		/// <returns>the parent IPCMNavigatorStructureObject</returns>
		private DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject GetParentIEDNso(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject selectedNso)
		{
			// Starts at the selected object itself, so a Device or ElectronicUnit is returned
			// unchanged. The walk returns null on reaching a missing parent or the Root, and also
			// when any call throws, for example when the input is null.
			DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject returnValue = selectedNso;
			try
			{
				while(returnValue.Dso.DataStructureObjectType != DataStructureObjectType.Device && returnValue.Dso.DataStructureObjectType != DataStructureObjectType.ElectronicUnit)
				{
					returnValue = returnValue.GetParent();
					if(returnValue == null || returnValue.Dso.DataStructureObjectType == DataStructureObjectType.Root)
					{
						returnValue = null;
						break;
					}
				}
			}
			catch
			{
				returnValue = null;
			}
			return returnValue;
		}

		/// <summary>
		/// Gets the current language that to use.
		/// </summary>
		/// <returns> Returns the string naming the language to use. English is default.</returns>
		private string GetLanguage()
		{
			// Asks the user management tool for the current culture name, for example fi-FI. If
			// <assembly-relative Parameters>\Language Support\fi-FI is not a folder, the
			// two-letter code fi is used without checking that it exists. When the tool cannot be
			// reached or the culture name is empty, EN is returned.
			string language = "";
			try
			{
				IPCMUserManagement ipcmUM = (IPCMUserManagement)kernel.GetToolDescriptorInstance("UMS");
				language = ipcmUM.GetCurrentCulture().Name;

				if(!System.IO.Directory.Exists(System.IO.Path.Combine(System.IO.Path.Combine(this.GetThisDescriptionFileDirectory(), "Language Support"), language)))
					language = ipcmUM.GetCurrentCulture().Name.Substring(0,2);

			}
			catch{}

			if(language == "")
				return "EN";

			return language;
		}

			/// <summary>
		/// Gets the current communication standard that to use.
		/// </summary>
		/// <returns> Returns the string naming the communication standard to use. IEC is default.</returns>
		private string GetStandard()
		{
			// Starts from true, so when the tool, the method or the call is not available, the
			// result is IEC.
			bool useIEC = true;
				try
				{
				//dynamic call since older user management interfaces
				IPCMUserManagement ums = (IPCMUserManagement)kernel.GetToolDescriptorInstance("UMS");

				System.Type umsType = ums.GetType();

				if(null != umsType.GetMethod("UseIEC"))
				{
					// DeclaredOnly binds only a UseIEC declared on the object's own runtime type.
					// If it cannot bind, the exception is swallowed and the IEC default stays.
					const System.Reflection.BindingFlags flags =  BindingFlags.InvokeMethod | BindingFlags.Instance |
						BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
					// Holds the return value of UseIEC. False gives "ANSI"; true, or no call at
					// all, gives "IEC".
					useIEC = (bool)umsType.InvokeMember("UseIEC", flags, null, ums, null);	
				}
				else
				{
					if(kernel.DebugModeEnabled)
					{
						// Only in debug mode is an exception object created for the missing
						// method; the result still falls back to IEC.
						new PCMToolException("UseIEC() missing in DRAVEVIO.PCM.PCMInterfaces\n", Utility.Logging.Category.Initialization);
					}
				}						 
				
			}
			catch{}

			if(!useIEC)
				return "ANSI";

			return "IEC";
		}

		/// <summary>
		/// Gets the connectivity package root directory.
		/// </summary>
		/// <returns>
		/// The connectivity package root directory.
		/// </returns>
		private string GetConPackRootDirectory()
		{
			// Uses the assembly's folder unless the folder above it has the host folder name
			// checked below, compared case-insensitively. In that case it goes one further level
			// up. For C:\Root\Host\Bin with a matching Host, the result is C:\Root; otherwise it
			// is C:\Root\Host\Bin.
			string location = "";
			
			location = Path.GetDirectoryName(this.GetType().Assembly.Location);
			
			if ( string.Compare(Directory.GetParent(location).Name, "PCMFrame", true) == 0 )
				location = Directory.GetParent(location).Parent.FullName;

			return location;
		}


		/// <summary>
		/// Handles the import.
		/// </summary>
		private void import_Click(Object sender, PCMVerbEventArgs e)
		{

			import.ImportConfiguration(e.Nso);

		}

		/// <summary>
		/// For saving settings in a dat file.
		/// </summary>
		private void export_Click(Object sender, PCMVerbEventArgs e)
		{
			import.ExportFile(e.Nso);
		}

		/// <summary>
		/// For measuring memory usage during paramter editing.
		/// </summary>
		private void nuller_Click(Object sender, PCMVerbEventArgs e)
		{
			long memory = System.GC.GetTotalMemory(true) / 1000;//convert to kB
			long deltaMem = 0;

			deltaMem = memory - paramMemoryUsage;
			
			MessageBox.Show("Memory usage now: \t" + memory.ToString() + "kB\nMemory usage since last click: \t" + deltaMem.ToString() + "kB");

			this.paramMemoryUsage = memory;
		}


		#region IPCMParameterDispatcherBroker

		/// <summary>
		/// Returns an object that implements the IPCMParameterDispatcher interface. This object is used by PCM600 to communicate with device.
		/// </summary>
		/// <returns> An object implementing the IPCMParameterDispatcher interface.</returns>
		public DRAVEVIO.PCM.PCMInterfaces.Tools.PST.IPCMParameterDispatcher GetParameterDispatcher()
		{
			// A new dispatcher is created on every call; none is cached.
			return new DRAVEVIO.FI.ParameterDispatcher.ParameterDispatcher();
		}

		#endregion IPCMParameterDispatcherBroker

		#region IPCMParameterTypeDataBroker

		/// <summary>
		/// Gets the categorized parameters belonging to this node. PST scope related
		/// </summary>
		/// <param name="nso">The selected object from Project Explorer.</param>
		/// <returns>An array of Data objects, describing each chapter and containing the member parameters.</returns> 
		public DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterTypeData[] GetParameters( IPCMNavigatorStructureObject nso )
		{
			// Works only for FUNCTION objects. It builds the base name
			// FunctionID_FunctionRevision, for example F1_2, and reads F1_2.xml from
			// <root>\Parameters. It loads F1_2.resources from Language
			// Support\<language>\<standard>. Each commonSA:Parameter element becomes one
			// ParameterData that carries its cases attribute, its inner XML and the resource
			// manager. A missing or unreadable file gives null.
			XmlTextReader xtr = null;
			ResourceManager rs = null;
			string funID = "";
			string funRev = "";
			string filepath = "";
			string languagefilepath = "";

			// This checks the type of the object type, not the Dso's structure object type that
			// the LN methods test.
			if((int)nso.PCMObjectType.Type == (int)ObjectTypeENUM.FUNCTION )
			{
				try
				{
					if(nso.Dso.HasProperty("FunctionID"))
						funID = (string)nso.Dso.GetPropertyValue("FunctionID");

					if(nso.Dso.HasProperty("FunctionRevision"))
						funRev = (string)nso.Dso.GetPropertyValue("FunctionRevision");
				}
				catch
				{
					// If a property read throws, funID and funRev keep "" or a partial value, so
					// the file name degenerates, for example to _.xml, and the existence check
					// below decides the result.
					new PCMToolException(resourceManager.GetString("invalidProperties"));
				}

				filepath = "";
				languagefilepath = "";

					filepath = System.IO.Path.Combine(this.GetDescriptionFileDirectory(nso), funID + "_" + funRev + ".xml");
					// Language folder candidate; when it does not exist, the EN folder is used
					// instead.
					languagefilepath = System.IO.Path.Combine(System.IO.Path.Combine(this.GetDescriptionFileDirectory(nso), "Language Support"), this.GetLanguage());
					
					if(!System.IO.Directory.Exists(languagefilepath))
					{
						languagefilepath = System.IO.Path.Combine(System.IO.Path.Combine(this.GetDescriptionFileDirectory(nso), "Language Support"), "EN");
					}				


					// The standard folder is appended. If the .resources file is not there, the
					// sibling IEC folder is used: ...\EN\ANSI becomes ...\EN\IEC. The IEC folder
					// is not checked here; the existence test below does that.
					languagefilepath = System.IO.Path.Combine(languagefilepath, GetStandard());
					if(!System.IO.File.Exists(System.IO.Path.Combine(languagefilepath, funID + "_" + funRev + ".resources")))
					{
						languagefilepath = System.IO.Path.Combine(System.IO.Directory.GetParent(languagefilepath).FullName, "IEC");
					}


				if(System.IO.File.Exists(filepath) && System.IO.File.Exists(System.IO.Path.Combine(languagefilepath, funID + "_" + funRev + ".resources")))
				{
					try
					{
						xtr = new XmlTextReader(filepath);							
						// With no resolver, the reader fetches no external DTDs or entities
						// referenced by the file.
						xtr.XmlResolver = null;
						// A file-based manager looks for <baseName>.resources in languagefilepath;
						// with a null type it creates ordinary ResourceSets.
						rs = System.Resources.ResourceManager.CreateFileBasedResourceManager(funID + "_" + funRev, 
							languagefilepath, null);
					}
					catch(Exception e)
					{
						new PCMToolException(resourceManager.GetString("invalidPath") + e.Message);
						return null;
					}
				}
				else
				{
					new PCMToolException(resourceManager.GetString("invalidPath") + " " + filepath + " or " + System.IO.Path.Combine(languagefilepath, funID + "_" + funRev + ".resources"));
					return null;
				}

				ArrayList ar = new ArrayList();

				if(rs == null)
					return null;
				
				while(xtr.Read())
				{
					// The prefix is compared as text, not as a namespace URI, so the description
					// file must use exactly the commonSA prefix. End tags are skipped so that each
					// element is taken once; ReadInnerXml leaves the reader on the next node, which
					// the inner loop takes when it is another Parameter.
					while( xtr.Prefix.Equals("commonSA") && xtr.LocalName.Equals("Parameter") && xtr.NodeType != XmlNodeType.EndElement)
						ar.Add(new PST.ParameterData(xtr.GetAttribute("cases"), xtr.ReadInnerXml(), rs));
				}

				rs = null;

				// The reader is closed only on this success path, after every parameter has been
				// collected.
				xtr.Close();
				return(IParameterTypeData[]) ar.ToArray(typeof(DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterTypeData));
			}
			
			return null;
		}

		
		#endregion IPCMParameterTypeDataBroker

		#region IPCMMenuForCommunicationBroker

		/// <summary>
		///Gets the menu tree structure for the node.
		/// </summary>
		/// <param name="nso">The selected object from Project Explorer.</param>
		/// <returns>The parameter menus top node.</returns>
		public DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterMenu GetMenu(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso)
		{
			// Follows the same FUNCTION-only lookup and language and standard fallback as
			// GetParameters. The XML is loaded whole and turned into a menu tree by MenuBuilder.
			// Afterwards the tree is scanned for setting group parameters, which are stored under
			// the GUID of the owning IED.
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.XmlResolver = null;
			ResourceManager rs = null;
			string funID = "";
			string funRev = "";
			string filepath = "";
			string languagefilepath = "";

			if((int)nso.PCMObjectType.Type == (int)ObjectTypeENUM.FUNCTION )
			{
				try
				{
					if(nso.Dso.HasProperty("FunctionID"))
						funID = (string)nso.Dso.GetPropertyValue("FunctionID");

					if(nso.Dso.HasProperty("FunctionRevision"))
						funRev = (string)nso.Dso.GetPropertyValue("FunctionRevision");
				}
				catch
				{
					new PCMToolException(resourceManager.GetString("invalidProperties"));
				}

				filepath = "";
				languagefilepath = "";

				// Same file locations as GetParameters: package root Parameters for the XML and
				// Language Support for the resources.
				filepath = System.IO.Path.Combine(this.GetDescriptionFileDirectory(nso), funID + "_" + funRev + ".xml");
				languagefilepath = System.IO.Path.Combine(System.IO.Path.Combine(this.GetDescriptionFileDirectory(nso), "Language Support"), this.GetLanguage());
					
				if(!System.IO.Directory.Exists(languagefilepath))
				{
					languagefilepath = System.IO.Path.Combine(System.IO.Path.Combine(this.GetDescriptionFileDirectory(nso), "Language Support"), "EN");
				}

				// A missing .resources file under the chosen standard moves the lookup to the
				// sibling IEC folder.
				languagefilepath = System.IO.Path.Combine(languagefilepath, GetStandard());
				if(!System.IO.File.Exists(System.IO.Path.Combine(languagefilepath, funID + "_" + funRev + ".resources")))
				{
					languagefilepath = System.IO.Path.Combine(System.IO.Directory.GetParent(languagefilepath).FullName, "IEC");
				}

				if(System.IO.File.Exists(filepath) && System.IO.File.Exists(System.IO.Path.Combine(languagefilepath, funID + "_" + funRev + ".resources")))
				{
					try
					{
						xmldoc.Load(filepath);
						rs = System.Resources.ResourceManager.CreateFileBasedResourceManager(funID + "_" + funRev, 
							languagefilepath, null);
					}
					catch (Exception e)
					{					
						new PCMToolException(resourceManager.GetString("invalidPath") + ". " + e.Message);
						new PCMToolException(resourceManager.GetString("invalidPath") + " " + filepath + " or " + System.IO.Path.Combine(languagefilepath, funID + "_" + funRev + ".resources"));
						return null;
					}
				}
				else
				{
					new PCMToolException(resourceManager.GetString("invalidPath") + " " + filepath + " or " + System.IO.Path.Combine(languagefilepath, funID + "_" + funRev + ".resources"));
					return null;
				}

				if(rs == null)
					return null ;

				PST.MenuBuilder mn = new PST.MenuBuilder();
				IParameterMenu ipmn = mn.GetMenu(xmldoc, rs);

				
				// Only an empty caption, not a null one, is replaced by the object's caption.
				if(((PST.ParameterMenu)ipmn).Caption != null && ((PST.ParameterMenu)ipmn).Caption == "")
					((PST.ParameterMenu)ipmn).Caption = nso.Caption;

				rs = null;
				xmldoc = null;

				//Aadding active setting group to fill the hashtable activeGroupsReturned
				try
				{
					// If no Device or ElectronicUnit parent is found, reading GuidValue throws;
					// the catch below reports it and the menu is still returned.
					this.AddSettingGroupParameters(ipmn, nso, this.GetParentIEDNso(nso).GuidValue);
				}
				catch (Exception e) 
				{ 
					new PCMToolException(e.Message);
				}

				return ipmn;
			}

			return null;
		}


		#endregion IPCMMenuForCommunicationBroker
		
		#region IPCMConfigurationWizardBroker

		/// <summary>
		/// Returns an object that implements the IPCMConfigurationWizard interface. This object is used by PCM600 to communicate with the Configuration wizard.
		/// </summary>
		/// <returns> An object implementing the IPCMConfigurationWizard interface.</returns>
		public DRAVEVIO.PCM.PCMConfigurationWizard.IPCMConfigurationWizard GetConfigurationWizard()
		{
			// A new wizard is created on each call and kept in configurationWizardAvanti, which
			// always holds the most recent one.
			configurationWizardAvanti = new DRAVEVIO.FI.ConfigurationWizardAvanti.ConfigurationWizardAvanti();
			return configurationWizardAvanti;
		}
		
		/// <summary>
		/// The wizard can use this method to import function blocks from the wizard start page.
		/// </summary>
		public void ImportConfigurationFromWizard(IPCMNavigatorStructureObject nso, string[] fbs, string mimicFilePath)
		{
			import.ImportConfiguration(nso);
		}

		/// <summary>
		/// Shows the wizard modally, so the verb handler blocks until the dialog closes.
		/// configWizard keeps the last wizard shown.
		/// </summary>
		private void StartWizard(IPCMNavigatorStructureObject nso)
		{	
			configWizard = new DRAVEVIO.PCM.PCMConfigurationWizard.PCMConfigurationWizard(nso);
			configWizard.EnableNextButton = Crownwood.DotNetMagic.Controls.Status.Default;
			configWizard.MinimizeBox = false;
			configWizard.MaximizeBox = false;
			configWizard.StartPosition = FormStartPosition.CenterParent;
			configWizard.ShowDialog();
		}
		public void wizard_Click(Object sender, PCMVerbEventArgs e)
		{		
			// Wired to the wizard verb that GetVerbs adds for the two product IDs it checks.
			this.StartWizard(e.Nso);
	
		}
		#endregion IPCMConfigurationWizardBroker

		#region IPCMDRDispatcherBroker

		/// <summary>
		/// Returns an object that implements the IPCMDRDispatcher interface. This object is used by PCM600 to communicate with the device.
		/// </summary>
		/// <returns> An object implementing the IPCMDRDispatcher interface.</returns>
		public DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces.IPCMDRDispatcher GetDRDispatcher()
		{
			// A new dispatcher is created on every call.
			return new DRCommDispatcherASerie();
		}


		#endregion IPCMDRDispatcherBroker

		#region IPCMDocumentViewer

		/// <summary>
		/// Lists manuals from &lt;root&gt;\Documents\&lt;language&gt;\&lt;standard&gt;. If the
		/// language folder is missing, EN is used; if the standard folder is then missing,
		/// &lt;root&gt;\Documents\EN\IEC is used, and that folder also serves as the per-file
		/// fallback. The user guide is a .pdf whose name starts with FI_ConnPack_. The other three
		/// manuals are fixed file names chosen by standard.
		/// </summary>
		public DRAVEVIO.PCM.PCMInterfaces.Tools.PCMDocumentVerbCollection GetDocumentVerbs(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso)
		{
			DRAVEVIO.PCM.PCMInterfaces.Tools.PCMDocumentVerbCollection pcmdvc = new DRAVEVIO.PCM.PCMInterfaces.Tools.PCMDocumentVerbCollection();

			string language = "";
			string prefixFile = "Documents";
			
			string filePath = "";
			string langPath = "Documents";
			string path = "";
			
			string libguide = "";
			string adr = "";
            
			adr = this.GetConPackRootDirectory();

			// Fallback folder, searched when a file is not found in the language and standard
			// folder.
			langPath = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(adr, prefixFile), "EN"), "IEC");

			// Holds the language code, for example fi or EN.
			language = this.GetLanguage();

			filePath = System.IO.Path.Combine(System.IO.Path.Combine(adr, prefixFile), language);
			if(!System.IO.Directory.Exists(filePath))
			{
				language = "EN";
			}				

			filePath = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(adr, prefixFile), language), this.GetStandard());
			if(!System.IO.Directory.Exists(filePath))
			{
				filePath = langPath;
			}			

			try
			{
				// Failing to list either folder reports a message and returns an empty collection,
				// because no verb has been added yet.
				string [] files = System.IO.Directory.GetFiles(filePath);

				for(int i=0;i<files.Length;++i)
				{
					path = files[i];
					// A later match overwrites an earlier one, so the last matching .pdf in
					// GetFiles order wins; that order is not guaranteed.
					if(System.IO.Path.GetFileName(path).StartsWith("FI_ConnPack_") && String.Compare(System.IO.Path.GetExtension(path), ".pdf", true) == 0) //Only ".pdf" are supported.!
						libguide = path;
				}

				if(libguide == "")
				{
					// The fallback folder is searched only when the primary folder holds no user
					// guide.
					files = System.IO.Directory.GetFiles(langPath);
					for(int i=0;i<files.Length;++i)
					{
						path = files[i];
						if(System.IO.Path.GetFileName(path).StartsWith("FI_ConnPack_") && String.Compare(System.IO.Path.GetExtension(path), ".pdf", true) == 0) //Only ".pdf" are supported.!
							libguide = path;
					}
				}
			}
			catch (Exception e)
			{
				new PCMToolMessage(resourceManager.GetString("noManuals") + " " + e.Message, Utility.Logging.Category.NoPersistance);
				return pcmdvc;
			}

			// The user guide verb is added only when a matching file was found.
			if(System.IO.File.Exists(libguide))
			{
				pcmdvc.Add(new PCMDocumentVerb(resourceManager.GetString("userGuide"),libguide));
			}
			try
			{
				// The installation manual name is the same for both standards; the operation and
				// technical manuals each have an IEC and an ANSI file.
				string install = "RE_610_IM_752265ENe.pdf";
				string techman = "REU610_TRM_755769ENb_IEC.pdf";
				string techmanansi = "REU610_TRM_755972ENb_ANSI.pdf";
				string opman = "REU610_OM_755770ENb_IEC.pdf";
				string opmanansi = "REU610_OM_755971ENb_ANSI.pdf";

				// The standard is queried again here and compared case-insensitively. Each manual
				// is taken from the primary folder first and from the fallback folder second, and
				// is left out when neither has it.
				if(String.Compare(this.GetStandard(), "ANSI", true) == 0)//ANSI
				{

					if(System.IO.File.Exists(System.IO.Path.Combine(filePath, install)))
						pcmdvc.Add(new PCMDocumentVerb(resourceManager.GetString("instGuide"),System.IO.Path.Combine(filePath, install)));
					else if(System.IO.File.Exists(System.IO.Path.Combine(langPath, install)))
						pcmdvc.Add(new PCMDocumentVerb(resourceManager.GetString("instGuide"),System.IO.Path.Combine(langPath, install)));

					if(System.IO.File.Exists(System.IO.Path.Combine(filePath, opmanansi)))
						pcmdvc.Add(new PCMDocumentVerb(resourceManager.GetString("operGuide"),System.IO.Path.Combine(filePath, opmanansi)));
					else if(System.IO.File.Exists(System.IO.Path.Combine(langPath, opmanansi)))
						pcmdvc.Add(new PCMDocumentVerb(resourceManager.GetString("operGuide"),System.IO.Path.Combine(langPath, opmanansi)));

					if(System.IO.File.Exists(System.IO.Path.Combine(filePath, techmanansi)))
						pcmdvc.Add(new PCMDocumentVerb(resourceManager.GetString("techGuide"),System.IO.Path.Combine(filePath, techmanansi)));
					else if(System.IO.File.Exists(System.IO.Path.Combine(langPath, techmanansi)))
						pcmdvc.Add(new PCMDocumentVerb(resourceManager.GetString("techGuide"),System.IO.Path.Combine(langPath, techmanansi)));
				}
				else
				{
					if(System.IO.File.Exists(System.IO.Path.Combine(filePath, install)))
						pcmdvc.Add(new PCMDocumentVerb(resourceManager.GetString("instGuide"),System.IO.Path.Combine(filePath, install)));
					else if(System.IO.File.Exists(System.IO.Path.Combine(langPath, install)))
						pcmdvc.Add(new PCMDocumentVerb(resourceManager.GetString("instGuide"),System.IO.Path.Combine(langPath, install)));

					if(System.IO.File.Exists(System.IO.Path.Combine(filePath, opman)))
						pcmdvc.Add(new PCMDocumentVerb(resourceManager.GetString("operGuide"),System.IO.Path.Combine(filePath, opman)));
					else if(System.IO.File.Exists(System.IO.Path.Combine(langPath, opman)))
						pcmdvc.Add(new PCMDocumentVerb(resourceManager.GetString("operGuide"),System.IO.Path.Combine(langPath, opman)));

					if(System.IO.File.Exists(System.IO.Path.Combine(filePath, techman)))
						pcmdvc.Add(new PCMDocumentVerb(resourceManager.GetString("techGuide"),System.IO.Path.Combine(filePath, techman)));
					else if(System.IO.File.Exists(System.IO.Path.Combine(langPath, techman)))
						pcmdvc.Add(new PCMDocumentVerb(resourceManager.GetString("techGuide"),System.IO.Path.Combine(langPath, techman)));
				}
			}
			catch
			{}//do nothing ,we dont care to show the documents.
			return pcmdvc;
		}
	
		#endregion IPCMDocumentViewer

		#region IPCMCommunicationMode

		/// <summary>
		//Gets all supported protocols for the API interface	
		/// </summary>
		[Browsable(false)]
		public DRAVEVIO.PCM.PCMInterfaces.Communication.PCMProtocolDefinition[] SupportedProtocols
		{				
			get
			{
				// Defines exactly one protocol, SPA, with disturbance recording file transfer and
				// access to settings and measured values. The number and version text are passed
				// through as given.
				PCMProtocolDefinition spa = new PCMProtocolDefinition("SPA", 100, "V203", FileTransferType.DisturbanceRecording, ParameterAccessType.SettingsAndMeasured);

				PCMProtocolDefinition[] ar = new PCMProtocolDefinition[1];
				ar[0] = spa;					
					
				return ar;
			}
		}

		#endregion IPCMCommunicationMode

        #region IDisposable Members

        /// <summary>
        /// Clears import and kernel. Verb handlers that use import must not run after this, while
        /// GetLanguage and GetStandard fall back to EN and IEC.
        /// </summary>
        public void Dispose()
        {
			import = null;
			kernel = null;
		}

        #endregion

        #region IPCMStructureHooks Members


        public void InitializePropertyAttributes(DRAVEVIO.PCM.Data.IDataStructureObject dso, DRAVEVIO.PCM.PCMInterfaces.IPCMObjectType objectType)
        {
            ;
        }

        #endregion

        #region IPCMStructureHooks Members


        /// <summary>
        /// These four hooks return false for every child, whatever object is passed.
        /// </summary>
        public bool AcceptChildDelete(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso)
        {
            return false;
        }

        public bool AcceptChildMove(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso)
        {
            return false; 
        }

        public bool AcceptChildCaptionChange(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso)
        {
            return false; 
        }

        public bool AcceptChildCopy(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso)
        {
            return false; 
        }

        #endregion

        #region IPCMParameterTypeDataInterfaceVersionBroker Members

		public DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.ParameterTypeDataInterfaceVersion GetSelectedInterfaceVersion(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso)
		{
			// Always reports interface version 2, for every object.
			return DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.ParameterTypeDataInterfaceVersion.InterfaceVersion2;
        }

        #endregion


        #region IPCMObjectAccess Members

		/// <summary>
		/// LN counterpart of GetParameters. The function properties come from the parameter data
		/// property table, and the files are looked up under the assembly-relative Parameters
		/// folder. The chosen resource folder is returned through paramResDir. Each ParameterData
		/// gets nso but no resource manager. Non-LN objects throw, and a failed property read or a
		/// missing file gives null.
		/// </summary>
		public DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterTypeData[] GetParametersForLNs( IPCMNavigatorStructureObject nso, out string paramResDir)
        {
			ArrayList ar = new ArrayList();

			XmlTextReader xtr = null;
			string funID = "";
			string funRev = "";
			string filepath = "";

			if((int)nso.Dso.DataStructureObjectType == (int)ObjectTypeENUM.LN )
			{
				bool getFun = true;
				
				getFun = true;
				try
				{
					if(nso.Dso.HasProperty("FunctionID", "DRAVEVIOParameterDataPropertyTable"))
						funID = (string)nso.Dso.GetPropertyValue("FunctionID", "DRAVEVIOParameterDataPropertyTable");

					if(nso.Dso.HasProperty("FunctionRevision", "DRAVEVIOParameterDataPropertyTable"))
						funRev = (string)nso.Dso.GetPropertyValue("FunctionRevision", "DRAVEVIOParameterDataPropertyTable");
				}
				catch
				{
					// A failed property read sets getFun to false, and the check below then
					// returns null before any file is opened.
					getFun = false;
				}

				filepath = "";
				paramResDir = "";

					filepath = System.IO.Path.Combine(this.GetThisDescriptionFileDirectory(), funID + "_" + funRev + ".xml");
					// paramResDir is chosen with the same fallback as GetParameters, but under
					// GetThisDescriptionFileDirectory. It is handed back to the caller even though
					// no resource manager is created here.
					paramResDir = System.IO.Path.Combine(System.IO.Path.Combine(this.GetThisDescriptionFileDirectory(), "Language Support"), this.GetLanguage());
					
					if(!System.IO.Directory.Exists(paramResDir))
					{
						paramResDir = System.IO.Path.Combine(System.IO.Path.Combine(this.GetThisDescriptionFileDirectory(), "Language Support"), "EN");
					}				


					paramResDir = System.IO.Path.Combine(paramResDir, GetStandard());
					if(!System.IO.File.Exists(System.IO.Path.Combine(paramResDir, funID + "_" + funRev + ".resources")))
					{
						paramResDir = System.IO.Path.Combine(System.IO.Directory.GetParent(paramResDir).FullName, "IEC");
					}

				// The .resources file must exist even though this method never loads it.
				if(getFun && System.IO.File.Exists(filepath) && System.IO.File.Exists(System.IO.Path.Combine(paramResDir, funID + "_" + funRev + ".resources")))
				{
					try
					{
						xtr = new XmlTextReader(filepath);					
						xtr.XmlResolver = null;
						
					}
					catch(Exception e)
					{
						new PCMToolException(resourceManager.GetString("invalidPath") + e.Message);
					}
				}
				else
				{
					return null;
				}

				while(xtr.Read())
				{
					while( xtr.Prefix.Equals("commonSA") && xtr.LocalName.Equals("Parameter") && xtr.NodeType != XmlNodeType.EndElement)
						ar.Add(new PST.ParameterData(xtr.GetAttribute("cases"), xtr.ReadInnerXml(), null, nso));
				}		
				
				xtr.Close();
				return(IParameterTypeData[]) ar.ToArray(typeof(DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterTypeData));
			}
			else
				throw new Exception("Given nso was not of type LN.");
        }
		
		#endregion

		#region IPCMMonitoringDispatcherBroker Members

		public DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.IPCMSignalMonitoringDispatcher GetSignalMonitoringDispatcher()
		{
			// A new dispatcher is created on every call.
			return new DRAVEVIO.FI.SignalMonitoringDispatcher.SignalMonitoringDispatcher();
		}


		#endregion

		#region IPCMParameterDispatcherInterfaceVersionBroker Members

		/// <summary>
		/// Get the selected interface version for the Parameter dispatcher
		/// </summary>
		public DRAVEVIO.PCM.PCMInterfaces.Tools.PST.IPCMParameterDispatcherInterfaceVersion GetSelectedIPCMParameterDispatcherInterfaceVersion()
		{
			// Always reports parameter dispatcher interface version 1.
			return DRAVEVIO.PCM.PCMInterfaces.Tools.PST.IPCMParameterDispatcherInterfaceVersion.InterfaceVersion1;
		}

		#endregion

		#region IPCMLanguageMappingBroker Members

		/// <summary>
		/// Merges every resource file in &lt;root&gt;\Parameters\Language
		/// Support\&lt;culture&gt;\&lt;standard&gt; into one table, and the first value seen for a
		/// key wins. For de-DE and ANSI it tries ...\de-DE\ANSI, then ...\de\ANSI, then ...\en\IEC.
		/// An empty root gives an empty table.
		/// </summary>
		public System.Collections.Hashtable GetParameterDescriptions(System.Globalization.CultureInfo culture, string standard)
		{
			string conPackDir = "";
			Hashtable ht = new Hashtable();

			CultureInfo ci = culture;
			string std = standard;

			conPackDir = GetConPackRootDirectory();
			if(conPackDir != "")
			{
				string fileName = "";
				string path = "";

				path = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(conPackDir, "Parameters"), "Language Support"), ci.Name), std);
				// A culture name shorter than two characters, such as the invariant culture's,
				// makes Substring throw here, outside the try below, when the full-name folder is
				// missing.
				if(!Directory.Exists(path))
					path = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(conPackDir, "Parameters"), "Language Support"), ci.Name.Substring(0,2)), std);
				if(!Directory.Exists(path))
				{
					// Both the language and the standard are reset together, so an unsupported
					// standard also switches the language to en.
					ci = CultureInfo.GetCultureInfo("en");
					std = "IEC";
					path = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(conPackDir, "Parameters"), "Language Support"), ci.Name.Substring(0,2)), std);
					new PCMToolException("The language (" + culture.Name + ") or standard (" + standard + ") is not supported. Returning defaults.");
				}

				try
				{
					// Every file in the folder is read as a binary .resources file. Any file that
					// cannot be read that way, and any other failure, is rethrown as a plain
					// Exception that keeps only the message.
					string[] files = Directory.GetFiles(path);						

					for (int i=0;i<files.Length;i++)
					{
						fileName = files[i];
						using (ResourceReader res = new ResourceReader(fileName))
						{
							IDictionaryEnumerator id  = res.GetEnumerator();
							while (id.MoveNext()) 
							{                     
								if(!ht.Contains(id.Key))
									ht.Add(id.Key, id.Value);
							}
						}
					}						
				}
				catch(Exception LNException)
				{
					throw new Exception("Error while getting language mappings.\n" + LNException.Message);
				}
			}

			return ht;
		}

		/// <summary>
		/// Reads one text file of key=value lines into a table. The file is
		/// &lt;culture&gt;_&lt;standard&gt;.txt, tried with the full culture name, then the
		/// two-letter name, then falling back to en_IEC.txt under ...\Communication\Language
		/// Support\en\IEC. If even that file is missing, the failure is rethrown as a plain
		/// Exception.
		/// </summary>
		public System.Collections.Hashtable GetCommunicationEventDescriptions(System.Globalization.CultureInfo culture, string standard)
		{
			string conPackDir = "";
			Hashtable ht = new Hashtable();

			CultureInfo ci = culture;
			string std = standard;

			conPackDir = GetConPackRootDirectory();
			if(conPackDir != "")
			{
				string fileName = "";
				string path = "";

				path = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(conPackDir, "Communication"), "Language Support"), ci.Name), std);
				if(!Directory.Exists(path))
					path = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(conPackDir, "Communication"), "Language Support"), ci.Name.Substring(0,2)), std);
				// For fi-FI and IEC, fi-FI_IEC.txt is tried first, then fi_IEC.txt, in whichever
				// folder was chosen above.
				fileName = System.IO.Path.Combine(path, ci.Name + "_" + std + ".txt");
				if(!System.IO.File.Exists(fileName))
					fileName = System.IO.Path.Combine(path, ci.Name.Substring(0,2) + "_" + std + ".txt");

				if(!System.IO.File.Exists(fileName))
				{
					ci = CultureInfo.GetCultureInfo("en");
					std = "IEC";
					path = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(conPackDir, "Communication"), "Language Support"), ci.Name.Substring(0,2)), std);
					fileName = System.IO.Path.Combine(path, ci.Name.Substring(0,2) + "_" + std + ".txt");
					new PCMToolException("The language (" + culture.Name + ") or standard (" + standard + ") is not supported. Returning defaults.");
				}

				string strLine = @"=";
				char[] splitChar = strLine.ToCharArray();
				string[] stringSplitted = null;

				try
				{
					using (System.IO.StreamReader reader = new System.IO.StreamReader(fileName))
					{
						while (((strLine = reader.ReadLine()) != null))
						{
							stringSplitted = strLine.Split(splitChar);
							// A line without '=' is skipped. For the first line with a given key
							// the text before the first '=' is the key; later lines with the same
							// key are ignored.
							if(stringSplitted.Length == 2)
							{
								if(!ht.Contains(stringSplitted[0]))
									ht.Add(stringSplitted[0], stringSplitted[1]);
							}
							else if(stringSplitted.Length > 2)
							{
								// The extra pieces are joined back with '=', so the line A=B=C
								// gives the key A and the value B=C.
								string val = stringSplitted[1];
								for(int index = 2;index < stringSplitted.Length;index++)
								{
									val = val + "=" + stringSplitted[index];
								}
								if(!ht.Contains(stringSplitted[0]))
									ht.Add(stringSplitted[0], val);
							}
						}
						reader.Close();
					}						
				}
				catch(Exception LNException)
				{
					throw new Exception("Error while getting language mappings.\n" + LNException.Message);
				}
			}

			return ht;
		}

		public System.Collections.Hashtable GetEventListDescriptions(System.Globalization.CultureInfo culture, string standard)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public System.Collections.Hashtable GetACTDescriptions(System.Globalization.CultureInfo culture, string standard)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public System.Collections.Hashtable GetSignalMonitoringDescriptions(System.Globalization.CultureInfo culture, string standard)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public System.Collections.Hashtable GetSMTDescriptions(System.Globalization.CultureInfo culture, string standard)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public System.Collections.Hashtable GetGDEDescriptions(System.Globalization.CultureInfo culture, string standard)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Lists the cultures named by the subfolders of &lt;root&gt;\Parameters\Language Support,
		/// whatever those folders contain. A missing folder throws, and a folder name that is not a
		/// culture makes GetCultureInfo throw, which is rethrown as a plain Exception.
		/// </summary>
		public System.Collections.ArrayList GetSupportedCultures()
		{
			string conPackDir = ""; ;
			ArrayList languages = new ArrayList();
			
			conPackDir = GetConPackRootDirectory();

			if(conPackDir != "")
			{
				string path = "";

				path = System.IO.Path.Combine(System.IO.Path.Combine(conPackDir, "Parameters"), "Language Support");
				if(Directory.Exists(path))
				{
					// The path is split on the platform separator, so the last piece is the
					// subfolder's name, for example fi.
					char[] separator = new String(Path.DirectorySeparatorChar, 1).ToCharArray();

					string[] splitted = null;
					try
					{
						string[] files = Directory.GetDirectories(path);

						for(int i=0; i<files.Length; i++)
						{
							path = files[i];
							splitted = path.Split(separator);
							if(splitted.Length > 1)
							{
								// Cultures are compared with CultureInfo equality, so folders
								// named EN and en add a single entry.
								if(!languages.Contains(CultureInfo.GetCultureInfo(splitted[splitted.Length-1])))
									languages.Add(CultureInfo.GetCultureInfo(splitted[splitted.Length-1]));
							}
						}
					}
					catch (Exception LNException)
					{
						throw new Exception("Error while getting count of language mappings.\n" + LNException.Message);
					}
				}
				else
				{
					throw new Exception("Connectivity package doesn't have valid language structures!");
				}
			}			
			
			return languages;
		}

		#endregion

		#region LanguageMapping functions

		/// <summary>
		///Gets the menu tree structure for the node.
		/// </summary>
		/// <param name="nso">The selected object from Project Explorer.</param>
		/// <returns>The parameter menus top node.</returns>
		public DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterMenu GetMenusForLNs( IPCMNavigatorStructureObject nso, out string paramResDir)
		{
			// LN counterpart of GetMenu that builds the menu without a resource manager. It does
			// not scan for setting groups, but it still requires the .resources file to exist and
			// returns its folder in paramResDir. Unlike the LN parameter methods, a non-LN object
			// gives null instead of an exception.
			ArrayList ar = new ArrayList();

			XmlDocument xmldoc = new XmlDocument();
			xmldoc.XmlResolver = null;
			string funID = "";
			string funRev = "";
			paramResDir = "";
			bool getFun;
			
			string filepath = "";


			if((int)nso.Dso.DataStructureObjectType == (int)ObjectTypeENUM.LN )
			{
				getFun = true;
			
				getFun = true;
				try
				{
					
					if(nso.Dso.HasProperty("FunctionID", "DRAVEVIOParameterDataPropertyTable"))
						funID = (string)nso.Dso.GetPropertyValue("FunctionID", "DRAVEVIOParameterDataPropertyTable");

					if(nso.Dso.HasProperty("FunctionRevision", "DRAVEVIOParameterDataPropertyTable"))
						funRev = (string)nso.Dso.GetPropertyValue("FunctionRevision", "DRAVEVIOParameterDataPropertyTable");
				}
				catch
				{
					getFun = false;
				}


				filepath = "";
				filepath = System.IO.Path.Combine(this.GetThisDescriptionFileDirectory(), funID + "_" + funRev + ".xml");
				paramResDir = System.IO.Path.Combine(System.IO.Path.Combine(this.GetThisDescriptionFileDirectory(), "Language Support"), this.GetLanguage());
				
				if(!System.IO.Directory.Exists(paramResDir))
				{
					paramResDir = System.IO.Path.Combine(System.IO.Path.Combine(this.GetThisDescriptionFileDirectory(), "Language Support"), "EN");
				}				


				paramResDir = System.IO.Path.Combine(paramResDir, GetStandard());
				if(!System.IO.File.Exists(System.IO.Path.Combine(paramResDir, funID + "_" + funRev + ".resources")))
				{
					paramResDir = System.IO.Path.Combine(System.IO.Directory.GetParent(paramResDir).FullName, "IEC");
				}


				// Only when both properties were read and both files exist is the XML loaded; any
				// failure here returns null.
				if(getFun && System.IO.File.Exists(filepath) && System.IO.File.Exists(System.IO.Path.Combine(paramResDir, funID + "_" + funRev + ".resources")))
				{
					try
					{
						xmldoc.Load(filepath);
					}
					catch
					{
						new PCMToolException(resourceManager.GetString("invalidPath"));
						return null;
					}
				}
				else
				{
					return null;
				}		
				

				PST.MenuBuilder mn = new PST.MenuBuilder();
				// Passing null gives MenuBuilder no resource manager to resolve texts with.
				IParameterMenu ipmn = mn.GetMenu( xmldoc, null);
			
				if(((PST.ParameterMenu)ipmn).Caption != null && ((PST.ParameterMenu)ipmn).Caption == "")
					((PST.ParameterMenu)ipmn).Caption = nso.Caption;

				xmldoc = null;

				return ipmn;
			}
			else
				return null;
		}
		
		/// <summary>
		//Gets the menu tree structure for the node.
		/// </summary>
		/// <param name="nso">The selected object from Project Explorer.</param>
		/// <returns>The parameter menus top node.</returns>
		public DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterMenu GetLanguageMappedMenusForLNs(IPCMNavigatorStructureObject nso, out string paramResDir)
		{
			// Same lookup as GetMenusForLNs, but it also loads the .resources file into a
			// file-based manager and passes it to MenuBuilder. Non-LN objects give null.
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.XmlResolver = null;
			ResourceManager rs = null;
			string funID = "";
			string funRev = "";
			paramResDir = "";
			bool getFun;

			string filepath = "";
			
			if((int)nso.Dso.DataStructureObjectType == (int)ObjectTypeENUM.LN )
			{
				getFun = true;

				getFun = true;
				try
				{
					if(nso.Dso.HasProperty("FunctionID", "DRAVEVIOParameterDataPropertyTable"))
						funID = (string)nso.Dso.GetPropertyValue("FunctionID", "DRAVEVIOParameterDataPropertyTable");

					if(nso.Dso.HasProperty("FunctionRevision", "DRAVEVIOParameterDataPropertyTable"))
						funRev = (string)nso.Dso.GetPropertyValue("FunctionRevision", "DRAVEVIOParameterDataPropertyTable");
				}
				catch
				{
					getFun = false;
				}


				filepath = "";
				filepath = System.IO.Path.Combine(this.GetThisDescriptionFileDirectory(), funID + "_" + funRev + ".xml");
				paramResDir = System.IO.Path.Combine(System.IO.Path.Combine(this.GetThisDescriptionFileDirectory(), "Language Support"), this.GetLanguage());
				
				if(!System.IO.Directory.Exists(paramResDir))
				{
					paramResDir = System.IO.Path.Combine(System.IO.Path.Combine(this.GetThisDescriptionFileDirectory(), "Language Support"), "EN");
				}
				

				paramResDir = System.IO.Path.Combine(paramResDir, GetStandard());
				if(!System.IO.File.Exists(System.IO.Path.Combine(paramResDir, funID + "_" + funRev + ".resources")))
				{
					paramResDir = System.IO.Path.Combine(System.IO.Directory.GetParent(paramResDir).FullName, "IEC");
				}

				if(getFun && System.IO.File.Exists(filepath) && System.IO.File.Exists(System.IO.Path.Combine(paramResDir, funID + "_" + funRev + ".resources")))
				{
					try
					{
						xmldoc.Load(filepath);
						rs = System.Resources.ResourceManager.CreateFileBasedResourceManager(funID + "_" + funRev, 
							paramResDir, null);
					}
					catch
					{
						new PCMToolException(resourceManager.GetString("invalidPath"));
						return null;
					}
				}
				else
				{
					return null;
				}

				PST.MenuBuilder mn = new PST.MenuBuilder();
				// Menu texts are resolved through rs, which points at the folder returned in
				// paramResDir.
				IParameterMenu ipmn = mn.GetMenu(xmldoc, rs);

				if(((PST.ParameterMenu)ipmn).Caption != null && ((PST.ParameterMenu)ipmn).Caption == "")
					((PST.ParameterMenu)ipmn).Caption = nso.Caption;

				rs = null;
				xmldoc = null;

				return ipmn;
			}
			else
				return null;
		}
		
		/// <summary>
		/// Gets the categorized parameters belonging to this node. PST scope related
		/// </summary>
		/// <param name="nso">The selected object from Project Explorer.</param>
		/// <returns>An array of Data objects, describing each chapter and containing the member parameters.</returns> 
		public DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterTypeData[] GetLanguageMappedParametersForLNs( IPCMNavigatorStructureObject nso, out string paramResDir)
		{
			// Same lookup as GetParametersForLNs, but each ParameterData also gets a file-based
			// resource manager for the chosen folder. Non-LN objects throw, and a failed property
			// read or a missing file gives null.
			ArrayList ar = new ArrayList();

			XmlTextReader xtr = null;
			ResourceManager rs = null;
			string funID = "";
			string funRev = "";
			paramResDir = "";
			bool getFun;

			string filepath = "";

			if((int)nso.Dso.DataStructureObjectType == (int)ObjectTypeENUM.LN )
			{
				getFun = true;
				
				getFun = true;
				try
				{
					if(nso.Dso.HasProperty("FunctionID", "DRAVEVIOParameterDataPropertyTable"))
						funID = (string)nso.Dso.GetPropertyValue("FunctionID", "DRAVEVIOParameterDataPropertyTable");

					if(nso.Dso.HasProperty("FunctionRevision", "DRAVEVIOParameterDataPropertyTable"))
						funRev = (string)nso.Dso.GetPropertyValue("FunctionRevision", "DRAVEVIOParameterDataPropertyTable");
				}
				catch
				{
					getFun = false;
				}

				filepath = "";
				filepath = System.IO.Path.Combine(this.GetThisDescriptionFileDirectory(), funID + "_" + funRev + ".xml");
				paramResDir = System.IO.Path.Combine(System.IO.Path.Combine(this.GetThisDescriptionFileDirectory(), "Language Support"), this.GetLanguage());
				
				if(!System.IO.Directory.Exists(paramResDir))
				{
					paramResDir = System.IO.Path.Combine(System.IO.Path.Combine(this.GetThisDescriptionFileDirectory(), "Language Support"), "EN");
				}
				

				paramResDir = System.IO.Path.Combine(paramResDir, this.GetStandard());
				if(!System.IO.File.Exists(System.IO.Path.Combine(paramResDir, funID + "_" + funRev + ".resources")))
				{
					paramResDir = System.IO.Path.Combine(System.IO.Directory.GetParent(paramResDir).FullName, "IEC");
				}

				if(getFun && System.IO.File.Exists(filepath) && System.IO.File.Exists(System.IO.Path.Combine(paramResDir, funID + "_" + funRev + ".resources")))
				{
					try
					{
						xtr = new XmlTextReader(filepath);
						xtr.XmlResolver = null;
						// Loaded from paramResDir, the folder that was chosen after the language
						// and standard fallbacks.
						rs = System.Resources.ResourceManager.CreateFileBasedResourceManager(funID + "_" + funRev, 
							paramResDir, null);
					}
					catch(Exception e)
					{
						new PCMToolException(resourceManager.GetString("invalidPath") + e.Message);
					}
				}
				else
				{
					return null;
				}

				while(xtr.Read())
				{
					while( xtr.Prefix.Equals("commonSA") && xtr.LocalName.Equals("Parameter") && xtr.NodeType != XmlNodeType.EndElement)
						ar.Add(new PST.ParameterData(xtr.GetAttribute("cases"), xtr.ReadInnerXml(), rs, nso));
				}			

				rs = null;

				xtr.Close();
				return(IParameterTypeData[]) ar.ToArray(typeof(DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterTypeData));
			}
			else
				throw new Exception("Given nso was not of type LN.");
		}

		#endregion LanguageMapping functions
	
		#region IPCMIEDUMDispatcherBroker Members

		public DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM.IIEDUMDispatcher GetIEDUMDispatcher()
		{
			// New dispatcher and type data broker instances are created on every call; none are
			// cached.
			return new DRAVEVIO.FI.IEDUMDispathcerAvanti.IEDUMDispatcher();
		}

		public DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM.IIEDUMTypeDataBroker GetIEDUMTypeDataBroker()
		{
			return new DRAVEVIO.FI.IEDUMDispathcerAvanti.IEDUMTypeDataBroker();
		}
		#endregion
	}
}
