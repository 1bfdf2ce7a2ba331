/*
 * Describes one relay model to the host tool as an object type: where it may sit in the plant and
 * communication trees, which actions and tools it offers, and where its parameters, menus, texts
 * and user guide are found on disk. Most methods are host callbacks that work from the folder this
 * assembly was loaded from. They find an XML description named after a function's ID and revision,
 * plus a matching .resources file chosen by the user's language, falling back to English. The
 * kernel arrives through Initialize or the post phase of ObjectCreate. Until then ObjectTools
 * returns null and GetLanguage falls back to EN. GetMenu also fills a shared table of
 * setting-group parameters per relay, which GetActiveSettingGroupParameters reads and, when it is
 * empty, fills by calling GetMenu itself.
 */
using System;
using System.IO;
using System.Drawing;
using System.Resources;
using System.Reflection;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using Crownwood.DotNetMagic.Controls;
using DRAVEVIO.FI.ObjectTypeCommon;
using DRAVEVIO.FI.ConfigurationWizardAvanti;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Data.DataServer;
using DRAVEVIO.PCM.Data.PCMGeneral;
using DRAVEVIO.PCM.ObjectTypes;
using DRAVEVIO.PCM.ObjectTypes.FI.REU;
using DRAVEVIO.PCM.ObjectTypes.ObjectTypeCommonInterfaces;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.DRCON;

namespace DRAVEVIO.PCM.ObjectTypes.FI
{
    /// <summary>
	/// Summary description for the object type
	/// </summary>
    public class REU610 : GlobalizedObject, IPCMObjectType, IPCMStructureHooks, IPCMParameterDispatcherBroker, IPCMParameterTypeDataBroker, IPCMConfigurationWizardBroker, IPCMDRDispatcherBroker, IPCMCommunicationMode, IPCMDocumentViewer, IDisposable, DRAVEVIO.PCM.ObjectTypes.IPCMObjectAccess, DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IPCMParameterTypeDataInterfaceVersionBroker, DRAVEVIO.PCM.ObjectTypes.IPCMParameterForCommunicationBroker, DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.IPCMSignalMonitoringDispatcherBroker, DRAVEVIO.PCM.ObjectTypes.IPCMLanguageMappingBroker, DRAVEVIO.PCM.ObjectTypes.IPCMMenuForCommunicationBroker, DRAVEVIO.PCM.ObjectTypes.IPCMGetLanguageMappedParameterDataBroker
    {
        /// <summary>
        /// Shared by all instances: the constructor hands it to the GlobalizedObject base, and it
        /// supplies every localized caption, verb text and message here. The base name must match a
        /// resource embedded in this assembly; if none is found, GetString throws
        /// MissingManifestResourceException.
        /// </summary>
        private static ResourceManager resourceManager = new ResourceManager("REU610.Dyn_REU610", Assembly.GetExecutingAssembly());
        /// <summary>
        /// Replaced by a new wizard on every GetConfigurationWizard call; only the latest one is
        /// kept.
        /// </summary>
        private ConfigurationWizardAvanti configurationWizardAvanti;
        /// <summary>
        /// Holds the dialog opened by StartWizard; each call replaces it with a new form.
        /// </summary>
        private PCMConfigurationWizard.PCMConfigurationWizard configWizard;

        /// <summary>
        /// Relay types accepted for IEDType. PropertyChange matches typed text against these member
        /// names ignoring case, so a member added here becomes acceptable there too.
        /// </summary>
        [Flags]
        [Editor(typeof(SingleChoiceEditor), typeof(ListboxEditor))]
        public enum REUType
        {
            REU610 = 1
        }

        /// <summary>
        /// Revisions offered through RevisionREU610; C is the only member and also the field's
        /// starting value.
        /// </summary>
        public enum REU610Revision
        {
            C = 2
        }

        /// <summary>
        /// Create a class whose resource strings are bound to the correct 
        /// resource class. For this to work, the resource template
        /// class needs a custom CategoryAttribute that overrides
        /// GetLocalizedString().
        /// </summary>
        [AttributeUsage(AttributeTargets.Property)]
        internal class LocalizableCategoryAttribute : CategoryAttribute
        {
            /// <summary>
            /// The name is a key into the shared resource table, not display text.
            /// CategoryAttribute calls GetLocalizedString when Category is first read, and keeps
            /// the key itself if the lookup returns null.
            /// </summary>
            public LocalizableCategoryAttribute(string name) : base(name) { }

            protected override string GetLocalizedString(string val)
            {
                return resourceManager.GetString(val);
            }
        }

        /// <summary>
        /// The shared resource manager is passed on, so the base and this class read the same
        /// resource table.
        /// </summary>
        public REU610() : base(resourceManager)
        {

        }

        /// <summary>
        /// Backing values for IEDType and RevisionREU610; each instance starts at the only enum
        /// member.
        /// </summary>
        private REU610.REUType reuType = REU610.REUType.REU610;
        private REU610.REU610Revision revisionREU610 = REU610.REU610Revision.C;
        /// <summary>
        /// Last reading taken by nuller_Click, in kilobytes. It starts at zero, so the first click
        /// reports the whole total as the change.
        /// </summary>
        private long paramMemoryUsage = 0;
        /// <summary>
        /// Does the import and export work for the verbs and the wizard; Dispose sets it to null.
        /// </summary>
        private Import import = new Import();
        /// <summary>
        /// Null until Initialize or the post phase of ObjectCreate supplies it.
        /// </summary>
        private IPCMKernel kernel = null;

        /// <summary>
        /// Two-level cache. The outer key is a relay object's Guid. The value is an inner Hashtable
        /// that maps each linked setting-group parameter to the Guid of the function object whose
        /// menu held it. AddSettingGroupParameters fills it and GetActiveSettingGroupParameters
        /// reads it; nothing here removes entries.
        /// </summary>
        private Hashtable activeGroupsReturned = new Hashtable();

        /// <summary>
        /// Holds the last collection returned by GetProperties; each call overwrites it.
        /// </summary>
        private PropertyDescriptorCollection properties = null;

        /// <summary>
        /// Objects PCMKernel instance, given when the object is initialised
        /// </summary>
        /// <param name="ker"></param>
        public void Initialize(IPCMKernel ker)
        {
            // A later ObjectCreate post phase overwrites this with the parent object's kernel.
            this.kernel = ker;
        }

        /// <summary>
        /// Returns null, so this type names no data servers.
        /// </summary>
        [Browsable(false)]
        public string[] DataServers
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The category text is resolved through LocalizableCategoryAttribute, and the description
        /// comes from the resource key description.
        /// </summary>
        [LocalizableCategory("Appearance"),]
        public string Description
        {
            get
            {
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
        /// A fixed literal that is not localized, unlike Description and Group.
        /// </summary>
        [LocalizableCategory("Appearance"),]
        public string Caption
        {
            get
            {
                return "REU 610";
            }
        }
        /// <summary>
        /// Asks the base for its property collection on every call and caches it in properties; the
        /// navigator object is not consulted.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(IPCMNavigatorStructureObject nso)
        {
            properties = base.GetProperties();
            return properties;
        }
        /// <summary>
        /// Provide function protected actions
        /// </summary>
        /// <returns>Collection of verbs</returns>
        public PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso)
        {
            // The verb set depends on the host's product ID. For the two IDs checked, the import
            // verb is hidden, a visible wizard verb and a hidden WizardImport verb are added, and
            // in the IED tree the import verb is removed. For any other product ID, only the
            // visible import verb is returned.
            PCMVerbCollection verbList = new PCMVerbCollection();
            PCMVerb importVerb = new PCMVerb(resourceManager.GetString("generateConfiguration"));
            importVerb.Click += new PCMVerbEventHandler(import_Click);
            if ((nso.Kernel.ProductID == "PCM600") || (nso.Kernel.ProductID == "PCMFRAME")) importVerb.Visible = false;
            verbList.Add(importVerb);
            if ((nso.Kernel.ProductID == "PCM600") || (nso.Kernel.ProductID == "PCMFRAME"))
            {
                PCMVerb wizardVerb = new PCMVerb(resourceManager.GetString("configurationWizard"));
                wizardVerb.Click += new PCMVerbEventHandler(wizard_Click);
                verbList.Add(wizardVerb);

                // Hidden, so it never shows in a menu. It stays in the collection under the name
                // WizardImport, with the same handler as the import verb.
                PCMVerb wizardImportVerb = new PCMVerb("WizardImport");
                wizardImportVerb.Click += new PCMVerbEventHandler(import_Click);
                wizardImportVerb.Visible = false;
                verbList.Add(wizardImportVerb);
                // After this removal, the IED tree keeps only the wizard verb and the hidden
                // WizardImport verb.
                if (nso.StructureType == DataStructureType.IED) verbList.Remove(importVerb);
            }

            return verbList;
        }

        [Browsable(false)]
        public string Name
        {
            get
            {
                return "REU610";
            }
        }
        /// <summary>
        /// The result depends on the tree active in the navigator, not on the object asked about.
        /// The IED tree gets the LN wizard, and the communication tree gets the three listed tools.
        /// Any other tree, or a kernel that is not yet set, gives null.
        /// </summary>
        [Browsable(false), PCMPropertyAppendContent(true)]
        public string[] ObjectTools
        {
            get
            {
                if (kernel != null)
                {
                    if (kernel.Navigator.ActiveStructure.StructureType == DataStructureType.IED)
                        return new string[] { "LNWizard" };

                    else if (kernel.Navigator.ActiveStructure.StructureType == DataStructureType.Communication)
                        return new string[] { "PST", "DRHToolPCM600", "Signal Monitoring" };
                    else return null;
                }
                else return null;
            }
        }
        /// <summary>
        /// Always IED; GetMemberObjectType reports the same kind as a string.
        /// </summary>
        [Browsable(false)]
        public DataStructureObjectType Type
        {
            get
            {
                return DataStructureObjectType.IED;
            }
        }
        public string GetMemberObjectType(IPCMNavigatorStructureObject nso)
        {
            return "IED";
        }
        [Browsable(false)]
        public bool ParentControlByTypeEnabled
        {
            get
            {
                return true;
            }
        }
        [Browsable(false)]
        public bool ParentControlByNameEnabled
        {
            get
            {
                return true;
            }
        }
        [Browsable(false)]
        public string Group
        {
            get
            {
                return resourceManager.GetString("group");
            }
        }
        /// <summary>
        /// Loaded from REU610.ico beside the assembly on every read, so each access creates a new
        /// Image. Image.FromFile keeps the file locked while that image lives and throws if the
        /// file is missing.
        /// </summary>
        [Browsable(false)]
        public System.Drawing.Image Icon
        {
            get
            {
                return System.Drawing.Image.FromFile(Path.Combine(Path.GetDirectoryName(this.GetType().Assembly.Location), "REU610.ico"));
            }
        }
        /// <summary>
        /// Allowed parent kinds per tree: three kinds in the System tree, one subnetwork kind in
        /// the Communication tree, and null for any other tree.
        /// </summary>
        public DataStructureObjectType[] GetAcceptedParentsByType(DataStructureType dst)
        {
            if (dst.Equals(DataStructureType.System))
            {
                DataStructureObjectType[] dsot = { DataStructureObjectType.Bay, DataStructureObjectType.SubstationLevel, DataStructureObjectType.IED };
                return dsot;
            }

            else if (dst.Equals(DataStructureType.Communication))
            {
                DataStructureObjectType[] dsot = { DataStructureObjectType.SubNetwork605 };
                return dsot;
            }
            else return null;

        }
        /// <summary>
        /// The same four parent names are returned for every tree; dst is not used.
        /// </summary>
        public string[] GetAcceptedParentsByName(DataStructureType dst)
        {
            string[] acceptedParents = { "SPA Subnetwork", "IEC61850 Dongle", "IEC61850 IED GW", "Bay" };
            return acceptedParents;
        }
        public void ObjectCaptionChange(IPCMNavigatorStructureObject selectedNso, string currentCaption, string newCaption)
        {
        }
        /// <summary>
        /// Only IEDType changes are handled. A value that is not already a REUType, such as the
        /// text reu610 typed into a grid, is compared by name ignoring case. A match is parsed with
        /// Enum.Parse and written back as REUType.REU610.
        /// </summary>
        public void PropertyChange(string tableName, string propertyName, object oldPropertyValue, object newPropertyValue, IPCMNavigatorStructureObject selectedNso)
        {
            if (propertyName == "IEDType")
            {
                if (newPropertyValue.GetType() != typeof(REU610.REUType))
                {
                    object validValue = null;
                    bool isValid = false;
                    foreach (string s in Enum.GetNames(typeof(REU610.REUType)))
                    {
                        if (s.ToUpper().Equals(newPropertyValue.ToString().ToUpper()))
                        {
                            validValue = Enum.Parse(typeof(REU610.REUType), s, true);
                            isValid = true;
                            break;
                        }
                    }

                    if (isValid)
                        selectedNso.Dso.SetPropertyValue(propertyName, tableName, validValue);
                    else
                    {
                        // With no match, a warning PCMToolException object is built but not
                        // thrown, and the property is then reset to its specification's default.
                        // Any failure during that reset is swallowed.
                        new PCMToolException(newPropertyValue.ToString() + resourceManager.GetString("isNotValidPropertyFor") + resourceManager.GetString("IEDType"), Category.Warning);

                        try
                        {
                            selectedNso.Dso.SetPropertyValue(propertyName, tableName, selectedNso.Dso.GetPropertySpec(propertyName).DefaultValue);
                        }
                        catch { }
                    }
                }
                else
                {
                    // An enum value is copied as its name into SCLIedType when the object has that
                    // property, so REUType.REU610 stores the text REU610.
                    if (selectedNso.Dso.HasProperty("SCLIedType"))
                        selectedNso.Dso.SetPropertyValue("SCLIedType", newPropertyValue.ToString());
                }
            }
        }

        /// <summary>
        /// The delete, copy, move and insert hooks take no action in either phase.
        /// </summary>
        public void ObjectDelete(IPCMNavigatorStructureObject parentNso, IPCMNavigatorStructureObject sentencedToDeathNso, HookPhase phase)
        {
        }

        /// <summary>
        /// Only the post phase is handled. It takes the kernel from the parent, so ObjectTools
        /// works even when Initialize was not called on this instance.
        /// </summary>
        public void ObjectCreate(IPCMNavigatorStructureObject parentNso, IPCMNavigatorStructureObject newNso, HookPhase phase)
        {
            if (phase == HookPhase.Post)
            {
                this.kernel = parentNso.Kernel;
            }
        }

        public void ObjectCopy(IPCMNavigatorStructureObject sourceNso, IPCMNavigatorStructureObject newParentNso, IPCMNavigatorStructureObject newNso, HookPhase phase)
        {
        }

        public void ObjectMove(IPCMNavigatorStructureObject toBeMovedNso, IPCMNavigatorStructureObject sourceParentNso, IPCMNavigatorStructureObject targetParentNso, HookPhase phase)
        {
        }

        public void ObjectInsert(IPCMNavigatorStructureObject toBeMovedNso, IPCMNavigatorStructureObject sourceParentNso, IPCMNavigatorStructureObject targetParentNso, HookPhase phase)
        {
        }

        /// <summary>
        /// A plain backing-field property; typed values are checked in PropertyChange, not in this
        /// setter.
        /// </summary>
        [LocalizableCategory("Hardware")]
        public REUType IEDType
        {
            get
            {
                return reuType;
            }
            set
            {
                reuType = value;
            }
        }

        [Browsable(true)]
        [LocalizableCategory("Hardware")]
        public REU610Revision RevisionREU610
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

        /// <summary>
        /// Set the browable attribute for property specification.
        /// True for browsable, false for non-browsable
        /// </summary>
        private static void SetBrowsableAttribute(PCM.Data.PropertySpec ps, bool yes)
        {
            // Replaces only the first BrowsableAttribute found, in place in the attribute array. A
            // specification with no such attribute is left unchanged, because nothing is appended.
            for (int i = 0; i < ps.Attributes.Length; ++i)
            {
                if (ps.Attributes[i].GetType() == typeof(BrowsableAttribute))
                {
                    ps.Attributes[i] = yes ? BrowsableAttribute.Yes : BrowsableAttribute.No;
                    break;
                }
            }
        }

        /// <summary>
        /// Retrieves the path to where the tools description xml files are located
        /// </summary>
        private string GetDescriptionFileDirectory(IPCMNavigatorStructureObject nso)
        {
            // The result is the Parameters folder under the package root. On any failure an empty
            // string comes back, and the callers' Path.Combine calls then build paths relative to
            // the working directory.
            string rootDirectory = "";
            string directory = "";

            try
            {
                rootDirectory = GetConPackRootDirectory();
                directory = Path.Combine(rootDirectory, "Parameters");
            }
            catch
            {
                // ignore exception and let th rest of the code show it
            }

            return directory;
        }

        /// <summary>
        /// Walks up from the assembly file. GetParent gives its folder, and the two Parent steps go
        /// two folders higher: for C:\R\A\B\x.dll the result is C:\R\Parameters. Unlike
        /// GetDescriptionFileDirectory, no package-root check is applied, and failures return an
        /// empty string.
        /// </summary>
        private string GetThisDescriptionFileDirectory(IPCMNavigatorStructureObject nso)
        {
            string rootDirectory = "";
            string directory = "";

            try
            {
                rootDirectory = this.GetType().Assembly.Location.ToString();
                rootDirectory = Directory.GetParent(rootDirectory).Parent.Parent.FullName;
                directory = Path.Combine(rootDirectory, "Parameters");
            }
            catch
            {
                // ignore exception and let th rest of the code show it
            }

            return directory;
        }

        /// <summary>
        /// Climbs from the given object to the nearest IED or IGW object; the given object counts
        /// if it already is one. Reaching a null parent, reaching a System object or any exception
        /// on the way gives null, so callers must expect null.
        /// </summary>
        private IPCMNavigatorStructureObject GetParentIEDNso(IPCMNavigatorStructureObject selectedNso)
        {
            IPCMNavigatorStructureObject returnNso = selectedNso;

            try
            {
                while ((returnNso.Dso.DataStructureObjectType != DataStructureObjectType.IED) && (returnNso.Dso.DataStructureObjectType != DataStructureObjectType.IGW))
                {
                    returnNso = returnNso.GetParent();
                    if ((returnNso == null) || (returnNso.Dso.DataStructureObjectType == DataStructureObjectType.System))
                    {
                        returnNso = null;
                        break;
                    }
                }
            }
            catch
            {
                returnNso = null;
            }

            return returnNso;
        }



        private string GetLanguage()
        {
            string lang = "";

            try
            {
                IPCMUserManagement ums = (IPCMUserManagement)kernel.GetToolDescriptorInstance("UMS");
                // Takes the first two characters of the user's current culture name, so fi-FI
                // gives fi. If the kernel is null, the user management tool is missing or the call
                // fails, lang stays empty and EN is used.
                lang = ums.GetCurrentCulture().Name.Substring(0, 2);
            }
            catch
            {
                // ignore exception and let the rest of the code handle it
            }

            // Else English
            if (lang == "")
                return "EN";
            else
                return lang;
        }

        /// <summary>
        /// Always IEC, so every path built with it ends in an IEC folder.
        /// </summary>
        private string GetStandard()
        {
            return "IEC";
        }



        /// <summary>
        /// Starts at the folder holding this assembly. When that folder's parent has the name
        /// checked below, ignoring case, the root moves two levels up: for
        /// C:\A\&lt;name&gt;\Bin\x.dll the folder is C:\A\&lt;name&gt;\Bin, its parent matches, and
        /// the root becomes C:\A.
        /// </summary>
        private string GetConPackRootDirectory()
        {
            string directory = Path.GetDirectoryName(this.GetType().Assembly.Location);

            // See if this assembly is maybe in PCMFrame catalog and check if correct directory used.
            if (String.Compare(Directory.GetParent(directory).Name, "PCMFrame", true) == 0)
            {
                directory = Directory.GetParent(directory).Parent.FullName;
            }

            return directory;
        }

        /// <summary>
        /// Both the visible import verb and the hidden WizardImport verb end here. The Import
        /// instance must still be set, which holds only until Dispose.
        /// </summary>
        private void import_Click(object sender, PCMVerbEventArgs e)
        {
            import.ImportConfiguration(e.Nso);
        }

        /// <summary>
        /// Hands export of the selected object to the same Import instance.
        /// </summary>
        private void export_Click(object sender, PCMVerbEventArgs e)
        {
            import.ExportFile(e.Nso);
        }

        private void nuller_Click(object sender, PCMVerbEventArgs e)
        {
            // GC.GetTotalMemory(true) forces a full collection before measuring, and dividing by
            // 1000 gives kilobytes. For example, 52,340,000 bytes gives 52340; with 50000 stored
            // from the previous click, 2340 is shown and 52340 becomes the new baseline.
            long memory = GC.GetTotalMemory(true) / 1000;
            long deltaMem = 0;
            deltaMem = memory - paramMemoryUsage;
            MessageBox.Show("Memory usage now: \t" + memory.ToString() + "kB" + "\nMemory usage since last click: \t" + deltaMem.ToString() + "kB");
            paramMemoryUsage = memory;
        }

        // Interface methods

        public IPCMParameterDispatcher GetParameterDispatcher()
        {
            // A new dispatcher is created on every request; none is cached here.
            return new ParameterDispatcher.ParameterDispatcher();
        }



        public IParameterTypeData[] GetParameters(IPCMNavigatorStructureObject nso)
        {

            XmlTextReader reader = null;
            ResourceManager rm = null;
            string functionID = "";
            string functionRev = "";

            // Only LNPCM objects get parameters; anything else gives null. With FunctionID F1 and
            // FunctionRevision B, the description is Parameters\F1_B.xml under the package root.
            // The texts come from F1_B.resources under Language Support\<language>\<standard>.
            if (nso.PCMObjectType.Type == DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType.LNPCM)
            {
                try
                {
                    if (nso.Dso.HasProperty("FunctionID"))
                        functionID = (string)nso.Dso.GetPropertyValue("FunctionID");
                    if (nso.Dso.HasProperty("FunctionRevision"))
                        functionRev = (string)nso.Dso.GetPropertyValue("FunctionRevision");
                }
                catch
                {
                    // A failed property read builds an exception object without throwing it. The
                    // IDs stay empty, so the names checked below become _.xml and _.resources.
                    new PCMToolException(resourceManager.GetString("invalidProperties"));
                }

                string descfile = "";
                string resourceFileDirectory = "";
                descfile = Path.Combine(GetDescriptionFileDirectory(nso), functionID + "_" + functionRev + ".xml");
                resourceFileDirectory = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), "Language Support"), GetLanguage());

                // The language fallback depends on whether this function's resource file exists,
                // not the folder. A language folder without F1_B.resources switches to EN.
                if (!File.Exists(Path.Combine(resourceFileDirectory, functionID + "_" + functionRev + ".resources")))
                    resourceFileDirectory = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), "Language Support"), "EN");
                resourceFileDirectory = Path.Combine(resourceFileDirectory, GetStandard());
                if (!File.Exists(Path.Combine(resourceFileDirectory, functionID + "_" + functionRev + ".resources")))
                    resourceFileDirectory = resourceFileDirectory = Path.Combine(resourceFileDirectory, "IEC");

                // Both the XML file and the chosen resource file must exist. Otherwise an
                // invalidPath exception object is built and null is returned.
                if (File.Exists(descfile) && File.Exists(Path.Combine(resourceFileDirectory, functionID + "_" + functionRev + ".resources")))
                {
                    try
                    {
                        reader = new XmlTextReader(descfile);
                        // CreateFileBasedResourceManager looks for <baseName>.resources in the
                        // given folder, so the base name must be the same ID_revision stem checked
                        // above.
                        rm = ResourceManager.CreateFileBasedResourceManager(functionID + "_" + functionRev, resourceFileDirectory, null);
                    }
                    catch (Exception e)
                    {
                        new PCMToolException(resourceManager.GetString("invalidPath") + e.Message);
                        return null;
                    }

                    ArrayList retVal = new ArrayList();
                    if (!(rm == null))
                    {
                        // Streams the XML and turns every start or empty commonSA:Parameter
                        // element into a ParameterData, built from its cases attribute and its
                        // inner XML. The match is on the literal prefix, not the namespace URI.
                        // ReadInnerXml moves the reader past the element's content, onto the
                        // next node, which the inner loop takes when it is another Parameter.
                        while (reader.Read())
                            while (reader.Prefix.Equals("commonSA") && reader.LocalName.Equals("Parameter") && reader.NodeType != XmlNodeType.EndElement)
                                retVal.Add(new PST.ParameterData(reader.GetAttribute("cases"), reader.ReadInnerXml(), rm));
                        // The reader is closed only on this path. An XML file with no matching
                        // elements gives an empty array, not null.
                        rm = null;
                        reader.Close();
                        return (IParameterTypeData[])retVal.ToArray(typeof(IParameterTypeData));
                    }
                    else
                        return null;
                }
                else
                {
                    new PCMToolException(resourceManager.GetString("invalidPath"));
                    return null;
                }
            }
            else
                return null;
        }

        public IParameterMenu GetMenu(IPCMNavigatorStructureObject nso)
        {
            XmlDocument doc = new XmlDocument();
            ResourceManager rm = null;
            string functionID = "";
            string functionRev = "";

            // Same file lookup as GetParameters, but the whole description is loaded into an
            // XmlDocument. Each fallback is recorded as a tool-log message naming the object.
            if (nso.PCMObjectType.Type == DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType.LNPCM)
            {
                try
                {
                    if (nso.Dso.HasProperty("FunctionID"))
                        functionID = (string)nso.Dso.GetPropertyValue("FunctionID");
                    if (nso.Dso.HasProperty("FunctionRevision"))
                        functionRev = (string)nso.Dso.GetPropertyValue("FunctionRevision");
                }
                catch
                {
                    new PCMToolException(resourceManager.GetString("invalidProperties"));
                }
                string descfile = "";
                string resourceFileDirectory = "";
                descfile = Path.Combine(GetDescriptionFileDirectory(nso), functionID + "_" + functionRev + ".xml");

                resourceFileDirectory = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), "Language Support"), GetLanguage());
                if (!File.Exists(Path.Combine(resourceFileDirectory, functionID + "_" + functionRev + ".resources")))
                {
                    new PCMToolMessage(resourceManager.GetString("languageNotSupported") + ": " + GetLanguage() + ". " + resourceManager.GetString("defaulting"), Category.ToolLog, "", nso.Caption);
                    resourceFileDirectory = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), "Language Support"), "EN");
                }
                resourceFileDirectory = Path.Combine(resourceFileDirectory, GetStandard());
                if (!File.Exists(Path.Combine(resourceFileDirectory, functionID + "_" + functionRev + ".resources")))
                {
                    new PCMToolMessage(resourceManager.GetString("standardNotSupported") + ": " + GetLanguage() + ". " + resourceManager.GetString("defaulting"), Category.ToolLog, "", nso.Caption);
                    resourceFileDirectory = resourceFileDirectory = Path.Combine(resourceFileDirectory, "IEC");
                }
                if (File.Exists(descfile) && File.Exists(Path.Combine(resourceFileDirectory, functionID + "_" + functionRev + ".resources")))
                {
                    try
                    {
                        doc.Load(descfile);
                        rm = ResourceManager.CreateFileBasedResourceManager(functionID + "_" + functionRev, resourceFileDirectory, null);
                    }
                    catch
                    {
                        new PCMToolException(resourceManager.GetString("invalidPath"));
                        return null;
                    }
                }
                else
                    new PCMToolException(resourceManager.GetString("invalidPath"));

                if (!(rm == null))
                {
                    PST.MenuBuilder builder = new PST.MenuBuilder();
                    // MenuBuilder turns the document into a menu tree, using rm for the texts. An
                    // empty root caption, but not a null one, is replaced by the object's caption.
                    IParameterMenu retVal = builder.GetMenu(doc, rm);
                    if (((PST.ParameterMenu)retVal).Caption != null && ((PST.ParameterMenu)retVal).Caption == "")
                        ((PST.ParameterMenu)retVal).Caption = nso.Caption;
                    rm = null;
                    doc = null;
                    try
                    {
                        // Registers the tree's setting-group parameters under the owning relay's
                        // Guid. If no relay is found, reading GuidValue on null throws, and the
                        // error is only reported; the menu is still returned.
                        AddSettingGroupParameters(retVal, nso, GetParentIEDNso(nso).GuidValue);
                    }
                    catch (Exception ex)
                    {
                        new PCMToolException(ex.Message);
                    }
                    return retVal;
                }
                else
                    return null;
            }
            else
                return null;
        }

        public PCMConfigurationWizard.IPCMConfigurationWizard GetConfigurationWizard()
        {
            // A new wizard object is created and kept in configurationWizardAvanti on every request.
            configurationWizardAvanti = new ConfigurationWizardAvanti();
            return configurationWizardAvanti;
        }

        /// <summary>
        /// The function-block list and the mimic path are not used; the whole configuration is
        /// imported, just as the import verb does.
        /// </summary>
        public void ImportConfigurationFromWizard(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso, string[] fbs, string mimicFilePath)
        {
            import.ImportConfiguration(nso);
        }

        private void StartWizard(IPCMNavigatorStructureObject nso)
        {
            // Opens the wizard modally, centred on its parent, with minimise and maximise turned
            // off and the Next button inactive at first. ShowDialog blocks until the user closes
            // it.
            configWizard = new PCMConfigurationWizard.PCMConfigurationWizard(nso);
            configWizard.EnableNextButton = Status.Inactive;
            configWizard.MinimizeBox = false;
            configWizard.MaximizeBox = false;
            configWizard.StartPosition = FormStartPosition.CenterParent;
            configWizard.ShowDialog();
        }

        public void wizard_Click(object sender, PCMVerbEventArgs e)
        {
            // Handler for the wizard verb added in GetVerbs.
            StartWizard(e.Nso);
        }
        public IPCMDRDispatcher GetDRDispatcher()
        {
            // A new dispatcher is returned on every call.
            return new DRCommDispatcherASerie();
        }

        public PCMDocumentVerbCollection GetDocumentVerbs(IPCMNavigatorStructureObject nso)
        {
            // Looks for the user guide in Documents\<language>\IEC under the package root and
            // falls back to Documents\EN\IEC. A file qualifies when its name starts with
            // FI_ConnPack_ and its extension is .pdf, ignoring case. If several qualify, the last
            // one in the listing wins.
            PCMDocumentVerbCollection documentVerbs = new PCMDocumentVerbCollection();
            string rootDirectory = "";
            string directory = "Documents";
            string directoryEN = "Documents";
            string userGuidePath = "";
            string lastdir = "";

            rootDirectory = GetConPackRootDirectory();

            string backslash = "\\";
            char[] tokeni = backslash.ToCharArray();
            string[] rootdirs = null;

            rootdirs = rootDirectory.Split(tokeni);

            if (rootdirs.Length > 0) lastdir = rootdirs[rootdirs.Length - 1];

            directoryEN = Path.Combine(Path.Combine(Path.Combine(rootDirectory, directory), "EN"), "IEC");

            directory = Path.Combine(Path.Combine(Path.Combine(rootDirectory, directory), GetLanguage()), GetStandard());
            // With language fi, the first folder tried is <root>\Documents\fi\IEC. If that folder
            // does not exist, only the English folder is searched.
            if (!Directory.Exists(directory)) directory = directoryEN;

            try
            {
                foreach (String s in Directory.GetFiles(directory))
                {
                    if ((Path.GetFileName(s).StartsWith("FI_ConnPack_")) && (String.Compare(Path.GetExtension(s), ".pdf", true) == 0))
                        userGuidePath = s;
                }
                // Also reached when the language folder exists but holds no matching PDF.
                if (userGuidePath == "")
                {
                    foreach (String s in Directory.GetFiles(directoryEN))
                    {
                        if ((Path.GetFileName(s).StartsWith("FI_ConnPack_")) && (String.Compare(Path.GetExtension(s), ".pdf", true) == 0))
                            userGuidePath = s;
                    }
                }
            }
            catch
            {
                // Any failure to list a folder, such as a missing English folder, builds an
                // exception object with the registryReadFailure text and returns an empty
                // collection.
                new PCMToolException(resourceManager.GetString("registryReadFailure"));
                return documentVerbs;
            }

            // An empty path fails File.Exists, so when no guide is found no verb is added.
            if (File.Exists(userGuidePath))
            {
                PCMDocumentVerb userGuideVerb = new PCMDocumentVerb(resourceManager.GetString("userGuide"), userGuidePath);
                documentVerbs.Add(userGuideVerb);
            }

            return documentVerbs;
        }

        [Browsable(false)]
        public PCMProtocolDefinition[] SupportedProtocols
        {
            get
            {
                // One protocol definition is reported, and a new array is built on every read.
                PCMProtocolDefinition def = new PCMProtocolDefinition("SPA", 100, "V203", FileTransferType.ProtocolSpecific, ParameterAccessType.ProtocolSpecific);
                PCMProtocolDefinition[] retVal = { def };
                return retVal;
            }
        }

        public void Dispose()
        {
            import = null;
            // Only the references to the Import instance and the kernel are dropped; the wizard
            // objects and the group cache stay. Import verbs and kernel-based tools must not run
            // after this.
            kernel = null;
        }

        /// <summary>
        /// Does nothing with either argument.
        /// </summary>
        public void InitializePropertyAttributes(DRAVEVIO.PCM.Data.IDataStructureObject dso, IPCMObjectType objectType)
        {
        }

        /// <summary>
        /// All four child checks refuse: deleting, moving, renaming and copying children are all
        /// rejected.
        /// </summary>
        public bool AcceptChildDelete(IPCMNavigatorStructureObject nso)
        {
            return false;
        }

        public bool AcceptChildMove(IPCMNavigatorStructureObject nso)
        {
            return false;
        }

        public bool AcceptChildCaptionChange(IPCMNavigatorStructureObject nso)
        {
            return false;
        }

        public bool AcceptChildCopy(IPCMNavigatorStructureObject nso)
        {
            return false;
        }

        #region IPCMParameterTypeDataInterfaceVersion members

        public DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.ParameterTypeDataInterfaceVersion GetSelectedInterfaceVersion(IPCMNavigatorStructureObject nso)
        {
            // Always selects the New interface version, whatever object is passed.
            return DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.ParameterTypeDataInterfaceVersion.New;
        }

        #endregion

        #region IPCMParameterForCommunicationBroker members

        /// <summary>
        /// Gets parameters for LN level objects
        /// </summary>
        /// <param name="nso">LN level structure object to get parameters for</param>
        /// <param name="resourceFileDirectory">Directory where parameter resources are located</param>
        /// <returns></returns>
        public DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterTypeData[] GetParametersForLNs(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso, out string resourceFileDirectory)
        {
            // Counterpart of GetParameters for LN objects. FunctionID and FunctionRevision are
            // read from the named parameter property table. Whether a folder exists, not a file,
            // decides the language and standard fallbacks. Once the LN check passes, the out
            // parameter always receives the chosen folder, even when null is returned.
            ArrayList retVal = new ArrayList();
            XmlTextReader reader = null;
            ResourceManager rm = null;
            string functionID = "";
            string functionRev = "";
            resourceFileDirectory = "";

            if (nso.Dso.DataStructureObjectType == DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType.LN)
            {
                // read common properties to variables
                bool functionProperties = true;
                functionProperties = true;

                try
                {
                    if (nso.Dso.HasProperty("FunctionID", "DRAVEVIOParameterDataPropertyTable"))
                        functionID = (string)nso.Dso.GetPropertyValue("FunctionID", "DRAVEVIOParameterDataPropertyTable");
                    if (nso.Dso.HasProperty("FunctionRevision", "DRAVEVIOParameterDataPropertyTable"))
                        functionRev = (string)nso.Dso.GetPropertyValue("FunctionRevision", "DRAVEVIOParameterDataPropertyTable");
                }
                catch
                {
                    // A failed read clears functionProperties, so null is returned instead of
                    // using empty IDs.
                    functionProperties = false;
                }

                // Get Inst strings
                string descfile = "";
                descfile = Path.Combine(GetDescriptionFileDirectory(nso), functionID + "_" + functionRev + ".xml");

                resourceFileDirectory = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), "Language Support"), GetLanguage());
                // With language fi and an existing Language Support\fi folder, fi is kept even if
                // it lacks this function's resource file. The final existence check then returns
                // null.
                if (!Directory.Exists(resourceFileDirectory))
                    resourceFileDirectory = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), "Language Support"), "EN");
                resourceFileDirectory = Path.Combine(resourceFileDirectory, GetStandard());
                if (!Directory.Exists(resourceFileDirectory))
                    resourceFileDirectory = resourceFileDirectory = Path.Combine(resourceFileDirectory, "IEC");

                if (functionProperties && File.Exists(descfile) && File.Exists(Path.Combine(resourceFileDirectory, functionID + "_" + functionRev + ".resources")))
                {
                    try
                    {
                        reader = new XmlTextReader(descfile);
                        rm = ResourceManager.CreateFileBasedResourceManager(functionID + "_" + functionRev, resourceFileDirectory, null);
                    }
                    catch (Exception e)
                    {
                        new PCMToolException(resourceManager.GetString("invalidPath") + e.Message);
                    }

                    while (reader.Read())
                    {
                        while (reader.Prefix.Equals("commonSA") && reader.LocalName.Equals("Parameter") && reader.NodeType != XmlNodeType.EndElement)
                            retVal.Add(new PST.ParameterData(reader.GetAttribute("cases"), reader.ReadInnerXml(), rm, nso));
                    }
                    rm = null;
                    reader.Close();
                    return (IParameterTypeData[])retVal.ToArray(typeof(IParameterTypeData));
                }
                else
                    return null;
            }
            else
                throw new Exception("Given nso was not of type LN.");
        }

        #endregion

        #region IPCMSignalMonitoringDispatcherBroker Members

        public IPCMSignalMonitoringDispatcher GetSignalMonitoringDispatcher()
        {
            // A new dispatcher is returned on every call.
            return new DRAVEVIO.FI.SignalMonitoringDispatcher.SignalMonitoringDispatcher();
        }

        #endregion

        #region IPCMMenuForCommunicationBroker Members

        public Hashtable GetActiveSettingGroupParameters(IPCMNavigatorStructureObject nso)
        {
            try
            {
                // On a cache miss, every LNPCM object below nso is collected, and GetMenu is
                // called on each only for its side effect of filling activeGroupsReturned; the
                // menus are discarded. GetMenu files entries under the parent relay's Guid, so the
                // lookup below finds them only when nso is that relay.
                if (!activeGroupsReturned.Contains(nso.GuidValue))
                {
                    new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("REU object: The SGHash was not initialized yet!! Have to do some XML reading ", DRAVEVIO.PCM.Utility.Logging.Category.ToolLog, "", nso.Caption);
                    ArrayList functionNodes = new ArrayList();

                    functionNodes.AddRange(GetFunctionChilds(nso));
                    foreach (IPCMNavigatorStructureObject functionNso in functionNodes)
                        GetMenu(functionNso);
                }
            }
            catch (Exception ex)
            {
                // Errors are only reported. The cached value, which may be null, is still
                // returned.
                new PCMToolException(ex);
            }

            // Hashtable's indexer gives null for a missing key, so an object with no registered
            // groups yields null.
            return (Hashtable)activeGroupsReturned[nso.GuidValue];
        }
        /// <summary>
        /// Depth-first collection. An LNPCM object is returned alone, without looking at its
        /// children. Any other object contributes the LNPCM objects of all its descendants, in node
        /// order. A leaf that is not LNPCM contributes nothing.
        /// </summary>
        private ArrayList GetFunctionChilds(IPCMNavigatorStructureObject nso)
        {
            ArrayList functionNsos = new ArrayList();

            if (nso.Dso.DataStructureObjectType == DataStructureObjectType.LNPCM)
                functionNsos.Add(nso);
            else if (nso.GetAllNodesOnObject().Length > 0)
            {
                foreach (IPCMNavigatorStructureObject childNso in nso.GetAllNodesOnObject())
                    functionNsos.AddRange(GetFunctionChilds(childNso));
            }

            return functionNsos;
        }

        private void AddSettingGroupParameters(IParameterMenu paramMenu, IPCMNavigatorStructureObject nso, Guid iedNsoGUID)
        {
            // Only menus with a linked parameter are registered: an Active group menu under a
            // Control setting parent, or any Group selection menu. Each adds its linked parameter
            // to the relay's inner table, mapped to nso's Guid. The first function to register a
            // parameter keeps it; later ones are ignored.
            if (paramMenu.LinkedParameter != null)
            {
                try
                {
                    if (paramMenu.Name == "Active group" && paramMenu.Parent.Name == "Control setting")
                    {
                        if (!activeGroupsReturned.ContainsKey(iedNsoGUID)) // safety check, should be ok if IED objects are "opened" first
                            activeGroupsReturned.Add(iedNsoGUID, new Hashtable());
                        if (!((Hashtable)activeGroupsReturned[iedNsoGUID]).ContainsKey(paramMenu.LinkedParameter))
                            ((Hashtable)activeGroupsReturned[iedNsoGUID]).Add(paramMenu.LinkedParameter, nso.GuidValue);
                    }
                    if (paramMenu.Name == "Group selection")
                    {
                        if (!activeGroupsReturned.ContainsKey(iedNsoGUID)) // safety check, should be ok if IED objects are "opened" first
                            activeGroupsReturned.Add(iedNsoGUID, new Hashtable());
                        if (!((Hashtable)activeGroupsReturned[iedNsoGUID]).ContainsKey(paramMenu.LinkedParameter))
                            ((Hashtable)activeGroupsReturned[iedNsoGUID]).Add(paramMenu.LinkedParameter, nso.GuidValue);
                    }
                }
                catch
                {
                    // do nothing, sometimes some parameters are needed and not used
                }
            }

            // Recursion continues into submenus even when this menu had no linked parameter.
            if (paramMenu.Menus.Length > 0)
            {
                foreach (IParameterMenu subMenu in paramMenu.Menus)
                    AddSettingGroupParameters(subMenu, nso, iedNsoGUID);
            }
        }

        #endregion

        #region IPCMLanguageMappingBroker Members

        /// <summary>
        /// The ACT, event list, GDE, SMT and signal monitoring description methods all throw when
        /// called.
        /// </summary>
        public Hashtable GetACTDescriptions(System.Globalization.CultureInfo culture, string standard)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public Hashtable GetCommunicationEventDescriptions(System.Globalization.CultureInfo culture, string standard)
        {
            string pFile = "";
            Hashtable langHash = new Hashtable();
            System.Globalization.CultureInfo currentCulture = culture;
            string currentStandard = standard;

            // Reads Communication\Language Support\<xx>\<standard>\<xx>_<standard>.txt under the
            // package root, where xx is the first two letters of the culture name. For example,
            // fi-FI with IEC gives fi\IEC\fi_IEC.txt.
            pFile = GetConPackRootDirectory();
            if (pFile != "")
            {
                string resourceFileDirectory = "";
                resourceFileDirectory = Path.Combine(Path.Combine(Path.Combine(Path.Combine(pFile, "Communication"), "Language Support"), currentCulture.Name.Substring(0, 2)), currentStandard);
                resourceFileDirectory = Path.Combine(resourceFileDirectory, currentCulture.Name.Substring(0, 2) + "_" + currentStandard + ".txt");
                // If the file is missing, IEC is tried in the same language folder, and an
                // exception object is built but not thrown.
                if (!File.Exists(resourceFileDirectory))
                {
                    currentStandard = "IEC"; // defaulting
                    resourceFileDirectory = Path.Combine(Path.Combine(Path.Combine(Path.Combine(pFile, "Communication"), "Language Support"), currentCulture.Name.Substring(0, 2)), currentStandard);
                    resourceFileDirectory = Path.Combine(resourceFileDirectory, currentCulture.Name.Substring(0, 2) + "_" + currentStandard + ".txt");
                    new PCMToolException("The language (" + culture.Name + ") or standard (" + standard + ") is not supported. Returning defaults.");
                }

                string searchString = "=";
                char[] tokeni = searchString.ToCharArray();
                String[] palat = null;

                try
                {
                    using (StreamReader reader = new StreamReader(resourceFileDirectory))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            // Each line is split at every equals sign. Exactly one gives a key and
                            // a value; more are joined back, so A=b=c maps A to b=c. Lines without
                            // one are skipped, and the first line for a key wins.
                            palat = line.Split(tokeni);
                            if (palat.Length == 2)
                            {
                                if (!langHash.Contains(palat[0]))
                                    langHash.Add(palat[0], palat[1]);
                            }
                            else if (palat.Length > 2)
                            {
                                string tmp = palat[1];
                                for (int i = 2; i < palat.Length; ++i)
                                    tmp += "=" + palat[i];
                                if (!langHash.Contains(palat[0]))
                                    langHash.Add(palat[0], tmp);
                            }

                        }
                        reader.Close();
                    }
                }
                catch (Exception e)
                {
                    // Any read failure, including a file still missing after the fallback, is
                    // rethrown as a plain Exception that carries only the message.
                    throw new Exception("Error while getting language mappings.\n" + e.Message);
                }
            }

            return langHash;
        }

        public Hashtable GetEventListDescriptions(System.Globalization.CultureInfo culture, string standard)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public Hashtable GetGDEDescriptions(System.Globalization.CultureInfo culture, string standard)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public Hashtable GetParameterDescriptions(System.Globalization.CultureInfo culture, string standard)
        {
            string pFile = "";
            Hashtable langHash = new Hashtable();

            System.Globalization.CultureInfo currentCulture = culture;
            string currentStandard = standard;

            // Merges every file in Parameters\Language Support\<xx>\<standard> into one table,
            // reading each as a binary .resources file. A missing folder switches the standard to
            // IEC. Keys already present are kept, so files listed earlier by Directory.GetFiles
            // win.
            pFile = GetConPackRootDirectory();
            if (pFile != "")
            {
                string resourceFileDirectory = "";
                resourceFileDirectory = Path.Combine(Path.Combine(Path.Combine(Path.Combine(pFile, "Parameters"), "Language Support"), currentCulture.Name.Substring(0, 2)), currentStandard);
                if (!Directory.Exists(resourceFileDirectory))
                {
                    currentStandard = "IEC"; // defaulting
                    resourceFileDirectory = Path.Combine(Path.Combine(Path.Combine(Path.Combine(pFile, "Parameters"), "Language Support"), currentCulture.Name.Substring(0, 2)), currentStandard);
                    new PCMToolException("The language (" + culture.Name + ") or standard (" + standard + ") is not supported. Returning defaults.");
                }

                try
                {
                    // Every file in the folder must be a valid resources file. Any other file
                    // makes ResourceReader throw, and the whole call fails with the wrapped
                    // message.
                    string[] resourceFiles = Directory.GetFiles(resourceFileDirectory);
                    for (int i = 0; i < resourceFiles.Length; ++i)
                    {
                        string file = resourceFiles[i];
                        using (IResourceReader reader = new ResourceReader(file))
                        {
                            IDictionaryEnumerator entries = reader.GetEnumerator();
                            while (entries.MoveNext())
                            {
                                if (!langHash.Contains(entries.Key))
                                    langHash.Add(entries.Key, entries.Value);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    throw new Exception("Error while getting language mappings.\n" + e.Message);
                }
            }

            return langHash;
        }

        public Hashtable GetSMTDescriptions(System.Globalization.CultureInfo culture, string standard)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public Hashtable GetSignalMonitoringDescriptions(System.Globalization.CultureInfo culture, string standard)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public ArrayList GetSupportedCultures()
        {
            string pFile = "";
            ArrayList cultures = new ArrayList();

            // Each subfolder of Parameters\Language Support is taken as a culture name and turned
            // into a specific culture, so a folder named fi gives fi-FI. Equal cultures are added
            // once. A folder name that is no culture makes the call throw, and so does a missing
            // Language Support folder.
            pFile = GetConPackRootDirectory();
            if (pFile != "")
            {
                string resourceFileDirectory = "";
                resourceFileDirectory = Path.Combine(Path.Combine(pFile, "Parameters"), "Language Support");

                if (Directory.Exists(resourceFileDirectory))
                {
                    string searchString = Path.DirectorySeparatorChar.ToString();
                    char[] tokeni = searchString.ToCharArray();
                    String[] palat = null;

                    try
                    {
                        string[] dirs = Directory.GetDirectories(resourceFileDirectory);

                        foreach (string dir in dirs)
                        {
                            // The last piece after splitting on the separator is the subfolder's
                            // own name.
                            palat = dir.Split(tokeni);

                            if (palat.Length > 1 && !cultures.Contains(System.Globalization.CultureInfo.CreateSpecificCulture(palat[palat.Length - 1])))
                                cultures.Add(System.Globalization.CultureInfo.CreateSpecificCulture(palat[palat.Length - 1]));
                        }
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Error while getting count of language mappings.\n" + e.Message);
                    }
                }
                else
                    throw new Exception("Connectivity package doesn't have valid language structures!");
            }
            return cultures;
        }

        #endregion

        #region IPCMGetLanguageMappedParameterDataBroker Members

        public IParameterMenu GetMenusForLNs(IPCMNavigatorStructureObject nso, out string paramResDir)
        {
            ArrayList retVal = new ArrayList();
            XmlDocument doc = new XmlDocument();
            string functionID = "";
            string functionRev = "";
            paramResDir = "";

            // Builds the menu tree for an LN object without texts. MenuBuilder gets a null
            // resource manager, and the caller receives the chosen resource folder through
            // paramResDir to look the texts up itself. Files are taken from the Parameters folder
            // two levels above the assembly folder, not the package root.
            if (nso.Dso.DataStructureObjectType == DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType.LN)
            {
                bool functionProperties = true;
                functionProperties = true;
                try
                {
                    if (nso.Dso.HasProperty("FunctionID", "DRAVEVIOParameterDataPropertyTable"))
                        functionID = (string)nso.Dso.GetPropertyValue("FunctionID", "DRAVEVIOParameterDataPropertyTable");
                    if (nso.Dso.HasProperty("FunctionRevision", "DRAVEVIOParameterDataPropertyTable"))
                        functionRev = (string)nso.Dso.GetPropertyValue("FunctionRevision", "DRAVEVIOParameterDataPropertyTable");
                }
                catch
                {
                    functionProperties = false;
                }


                string descfile = "";
                descfile = Path.Combine(GetThisDescriptionFileDirectory(nso), functionID + "_" + functionRev + ".xml");
                paramResDir = Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(nso), "Language Support"), GetLanguage());
                if (!File.Exists(Path.Combine(paramResDir, functionID + "_" + functionRev + ".resources")))
                    paramResDir = Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(nso), "Language Support"), "EN");
                paramResDir = Path.Combine(paramResDir, GetStandard());
                if (!File.Exists(Path.Combine(paramResDir, functionID + "_" + functionRev + ".resources")))
                    paramResDir = Path.Combine(Directory.GetParent(paramResDir).FullName, "IEC");

                // Every failure here, including a load error, returns null; a non-LN object also
                // gives null rather than an exception.
                if (functionProperties && File.Exists(descfile) && File.Exists(Path.Combine(paramResDir, functionID + "_" + functionRev + ".resources")))
                {
                    try
                    {
                        doc.Load(descfile);
                    }
                    catch
                    {
                        new PCMToolException(resourceManager.GetString("invalidPath"));
                        return null;
                    }
                }
                else
                    return null;

                PST.MenuBuilder builder = new PST.MenuBuilder();
                // An empty root caption is replaced by the LN object's caption, as in GetMenu.
                IParameterMenu retVal2 = builder.GetMenu(doc, null);
                if (((PST.ParameterMenu)retVal2).Caption != null && ((PST.ParameterMenu)retVal2).Caption == "")
                    ((PST.ParameterMenu)retVal2).Caption = nso.Caption;
                doc = null;
                return retVal2;
            }
            else
                return null;
        }

        public IParameterMenu GetLanguageMappedMenusForLNs(IPCMNavigatorStructureObject nso, out string paramResDir)
        {
            XmlDocument doc = new XmlDocument();
            ResourceManager rm = null;
            string functionID = "";
            string functionRev = "";
            paramResDir = "";

            // Same file choice as GetMenusForLNs. Here a resource manager over the ID_revision
            // file is handed to MenuBuilder, so the menu texts come out translated; paramResDir
            // still reports the folder used.
            if (nso.Dso.DataStructureObjectType == DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType.LN)
            {
                // read common properties to variables
                bool functionProperties = true;
                functionProperties = true;
                try
                {
                    if (nso.Dso.HasProperty("FunctionID", "DRAVEVIOParameterDataPropertyTable"))
                        functionID = (string)nso.Dso.GetPropertyValue("FunctionID", "DRAVEVIOParameterDataPropertyTable");
                    if (nso.Dso.HasProperty("FunctionRevision", "DRAVEVIOParameterDataPropertyTable"))
                        functionRev = (string)nso.Dso.GetPropertyValue("FunctionRevision", "DRAVEVIOParameterDataPropertyTable");
                }
                catch
                {
                    functionProperties = false;
                }

                string descfile = "";
                descfile = Path.Combine(GetThisDescriptionFileDirectory(nso), functionID + "_" + functionRev + ".xml");
                paramResDir = Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(nso), "Language Support"), GetLanguage());
                if (!File.Exists(Path.Combine(paramResDir, functionID + "_" + functionRev + ".resources")))
                    paramResDir = Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(nso), "Language Support"), "EN");
                paramResDir = Path.Combine(paramResDir, GetStandard());
                if (!File.Exists(Path.Combine(paramResDir, functionID + "_" + functionRev + ".resources")))
                    paramResDir = paramResDir = Path.Combine(paramResDir, "IEC");

                if (functionProperties && File.Exists(descfile) && File.Exists(Path.Combine(paramResDir, functionID + "_" + functionRev + ".resources")))
                {
                    try
                    {
                        doc.Load(descfile);
                        rm = ResourceManager.CreateFileBasedResourceManager(functionID + "_" + functionRev, paramResDir, null);
                    }
                    catch
                    {
                        new PCMToolException(resourceManager.GetString("invalidPath"));
                        return null;
                    }
                }
                else
                    return null;

                PST.MenuBuilder builder = new PST.MenuBuilder();
                IParameterMenu retVal = builder.GetMenu(doc, rm);
                if (((PST.ParameterMenu)retVal).Caption != null && ((PST.ParameterMenu)retVal).Caption == "")
                    ((PST.ParameterMenu)retVal).Caption = nso.Caption;
                rm = null;
                doc = null;
                return retVal;
            }
            else
                return null;
        }

        public IParameterTypeData[] GetLanguageMappedParametersForLNs(IPCMNavigatorStructureObject nso, out string paramResDir)
        {
            ArrayList retVal = new ArrayList();
            XmlTextReader reader = null;
            ResourceManager rm = null;
            string functionID = "";
            string functionRev = "";
            paramResDir = "";

            // Parameter-list counterpart of GetLanguageMappedMenusForLNs, with the same folder
            // choice from the assembly location. The commonSA:Parameter elements are streamed as
            // in GetParametersForLNs, and each ParameterData gets the resource manager and the LN
            // object. Failed property reads or missing files give null.
            if (nso.Dso.DataStructureObjectType == DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType.LN)
            {
                // read common properties to variables
                bool functionProperties = true;
                functionProperties = true;

                try
                {
                    if (nso.Dso.HasProperty("FunctionID", "DRAVEVIOParameterDataPropertyTable"))
                        functionID = (string)nso.Dso.GetPropertyValue("FunctionID", "DRAVEVIOParameterDataPropertyTable");
                    if (nso.Dso.HasProperty("FunctionRevision", "DRAVEVIOParameterDataPropertyTable"))
                        functionRev = (string)nso.Dso.GetPropertyValue("FunctionRevision", "DRAVEVIOParameterDataPropertyTable");
                }
                catch
                {
                    functionProperties = false;
                }

                // Get Inst strings
                string descfile = "";
                descfile = Path.Combine(GetThisDescriptionFileDirectory(nso), functionID + "_" + functionRev + ".xml");

                paramResDir = Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(nso), "Language Support"), GetLanguage());
                if (!File.Exists(Path.Combine(paramResDir, functionID + "_" + functionRev + ".resources")))
                    paramResDir = Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(nso), "Language Support"), "EN");
                paramResDir = Path.Combine(paramResDir, GetStandard());
                if (!File.Exists(Path.Combine(paramResDir, functionID + "_" + functionRev + ".resources")))
                    paramResDir = paramResDir = Path.Combine(paramResDir, "IEC");

                if (functionProperties && File.Exists(descfile) && File.Exists(Path.Combine(paramResDir, functionID + "_" + functionRev + ".resources")))
                {
                    try
                    {
                        reader = new XmlTextReader(descfile);
                        rm = ResourceManager.CreateFileBasedResourceManager(functionID + "_" + functionRev, paramResDir, null);
                    }
                    catch (Exception e)
                    {
                        new PCMToolException(resourceManager.GetString("invalidPath") + e.Message);
                    }

                    while (reader.Read())
                    {
                        while (reader.Prefix.Equals("commonSA") && reader.LocalName.Equals("Parameter") && reader.NodeType != XmlNodeType.EndElement)
                            retVal.Add(new PST.ParameterData(reader.GetAttribute("cases"), reader.ReadInnerXml(), rm, nso));
                    }
                    // An XML file with no matching elements gives an empty array rather than null.
                    rm = null;
                    reader.Close();
                    return (IParameterTypeData[])retVal.ToArray(typeof(IParameterTypeData));
                }
                else
                    return null;
            }
            else
                throw new Exception("Given nso was not of type LN.");
        }

        #endregion
    }
}
