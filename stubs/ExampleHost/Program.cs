// Example host: starts REU610 the way the configuration tool does and prints what each job gives.
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.ObjectTypes.FI;
using DRAVEVIO.PCM.ObjectTypes.FI.REU;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Tools;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.ProjectDataServer;

namespace ExampleHost
{
	public static partial class Program
	{
		public const string FunctionID = "PHLPTOC";
		public const string FunctionRevision = "1";

		public static int Main(string[] args)
		{
			Project p = new Project("PCM600", DataStructureType.PST, FunctionID, FunctionRevision);
			Identity(p);
			Verbs(p);
			Parents(p);
			Hooks(p);
			Parameters(p);
			Menu(p);
			LNs(p);
			Descriptions(p);
			Wizard(p);
			Dispatchers(p);
			Documents(p);
			Protocols(p);
			EnumeratedValues(p);
			ImportExport();

			return 0;
		}

		private static void Show(string name, object value)
		{
			Console.WriteLine("  " + name + ": " + (value is Array ? string.Join(", ", (string[])value) : value ?? "(null)"));
		}

		private static void Identity(Project p)
		{
			Console.WriteLine("1. Identity and property grid");
			Show("Description", p.Reu.Description);
			Show("Caption", p.Reu.Caption);
			Show("Name", p.Reu.Name);
			Show("Group", p.Reu.Group);
			Show("Icon", p.Reu.Icon.Size);
			Show("Type", p.Reu.Type);
			Show("DataServers", p.Reu.DataServers);
			foreach (PropertyDescriptor pd in p.Reu.GetProperties(p.Ied))
				Show("property " + pd.Category + "/" + pd.DisplayName, pd.GetValue(p.Reu));
			foreach (DataStructureType type in new DataStructureType[] { DataStructureType.NoDefinedType, DataStructureType.PST, DataStructureType.DataObjects })
			{
				p.Kernel.PCMNavigator.Active = type;
				Show("ObjectTools in " + type, p.Reu.ObjectTools);
			}
			p.Kernel.PCMNavigator.Active = DataStructureType.PST;
		}

		private static void Verbs(Project p)
		{
			Console.WriteLine("2. Verbs");
			foreach (PCMVerb verb in p.Reu.GetVerbs(p.Ied))
				Show("verb " + verb.Caption, verb.Visible ? "visible" : "hidden");
			Project objects = WithSCLTools();
			Show("WizardImport runs the import", Run(objects, objects.Ied, "WizardImport") + objects.Ied.GetAllNodesOnObject().Length + " children");
			Show("import outside the data object structure", Run(p, p.Ied, "Generate configuration"));
		}

		private static void Wizard(Project p)
		{
			Console.WriteLine("9. Configuration wizard");
			Show("wizard", p.Reu.GetConfigurationWizard().GetType().FullName);
			Project objects = WithSCLTools();
			DRAVEVIO.PCM.PCMConfigurationWizard.PCMConfigurationWizard.AutoFinish = true;
			Show("wizard verb, Finish imports", Run(objects, objects.Ied, "Configuration wizard") + objects.Ied.GetAllNodesOnObject().Length + " children");
			objects.Reu.ImportConfigurationFromWizard(objects.Ied, new string[0], "");
			Show("ImportConfigurationFromWizard again", objects.Ied.GetAllNodesOnObject().Length + " children");
		}

		private static void Parents(Project p)
		{
			Console.WriteLine("3. Accepted parents");
			foreach (DataStructureType type in new DataStructureType[] { DataStructureType.NoDefinedType, DataStructureType.PST, DataStructureType.DataObjects })
			{
				DataStructureObjectType[] types = p.Reu.GetAcceptedParentsByType(type);
				Show("by type in " + type, types == null ? null : string.Join(", ", Array.ConvertAll(types, t => t.ToString())));
			}
			Show("by name", p.Reu.GetAcceptedParentsByName(DataStructureType.PST));
		}

		private static void Hooks(Project p)
		{
			Console.WriteLine("4. Structure hooks");
			DataStructureObject dso = (DataStructureObject)p.Ied.Dso;
			dso.SetPropertyValue("PwdCloseSpaParamValue", 0);
			p.Reu.ObjectCreate(p.Bay, p.Ied, HookPhase.BeforePersisted);
			p.Reu.ObjectCreate(p.Bay, p.Ied, HookPhase.AfterPersisted);
			Show("PwdCloseSpaParamValue after create", dso.GetPropertyValue("PwdCloseSpaParamValue"));
			dso.SetPropertyValue("IEDType", "reu610");
			p.Reu.PropertyChange(DataStructureObject.DefaultTable, "IEDType", REU610.REUType.REU610, "reu610", p.Ied);
			Show("IEDType after \"reu610\"", dso.GetPropertyValue("IEDType").GetType().Name + "." + dso.GetPropertyValue("IEDType"));
			dso.SetPropertyValue("SCLIedType", "");
			p.Reu.PropertyChange(DataStructureObject.DefaultTable, "IEDType", "reu610", REU610.REUType.REU610, p.Ied);
			Show("SCLIedType after IEDType", dso.GetPropertyValue("SCLIedType"));
			p.Reu.PropertyChange(DataStructureObject.DefaultTable, "SCLIedType", "", "REU610", p.Ied);
			Show("SCLIedType change leaves IEDType", dso.GetPropertyValue("IEDType"));
			p.Reu.ObjectDelete(p.Bay, p.Ied, HookPhase.BeforePersisted);
			p.Reu.ObjectCopy(p.Ied, p.Bay, p.Ied, HookPhase.AfterPersisted);
			p.Reu.ObjectMove(p.Ied, p.Bay, p.Bay, HookPhase.AfterPersisted);
			p.Reu.ObjectInsert(p.Ied, p.Bay, p.Bay, HookPhase.AfterPersisted);
			Show("Accept delete/move/caption/copy", p.Reu.AcceptChildDelete(p.Function) + "/" + p.Reu.AcceptChildMove(p.Function) + "/" + p.Reu.AcceptChildCaptionChange(p.Function) + "/" + p.Reu.AcceptChildCopy(p.Function));
		}

		/// <summary>The function's parameters as the host's data server holds them.</summary>
		public static IParameterTypeData[] LoadParameters(Project p, ParameterDataServer server)
		{
			IParameterTypeData[] parameters = p.Reu.GetParameters(p.Function);
			server.Load(p.Function, parameters);
			return parameters;
		}

		private static void ShowParameters(IParameterTypeData[] parameters)
		{
			foreach (IParameterTypeData data in parameters)
			{
				string text = data.Caption + " (" + data.Type + ") = " + data.Parameter.GetValue() + " " + data.Unit + ", " + data.Access[0].Access;
				if (data.Type == ParameterType.NUMERIC)
					text += ", " + data.MinimumValue + ".." + data.MaximumValue + " step " + data.Step;
				foreach (ListElement choice in data.ValueChoice)
					text += ", " + choice.Value + "=" + choice.Description;
				Show(data.NativeName, text);
			}
		}

		private static void Parameters(Project p)
		{
			Console.WriteLine("5. Parameters of " + p.Function.Caption);
			ParameterDataServer server = new ParameterDataServer();
			IParameterTypeData[] parameters = LoadParameters(p, server);
			ShowParameters(parameters);
			server.SetValue(p.Function, "Operation", "0");
			Console.WriteLine("  after Operation = 0:");
			ShowParameters(parameters);
			Project missing = new Project(p.Kernel.ProductID, DataStructureType.PST, "PHIPTOC", "1");
			Show("function without a parameter file", missing.Reu.GetParameters(missing.Function));
		}

		private static void ShowMenu(IParameterMenu menu, string indent)
		{
			Console.WriteLine(indent + menu.Name + " \"" + ((PST.ParameterMenu)menu).Caption + "\"" + (menu.LinkedParameter == null ? "" : " -> " + menu.LinkedParameter));
			foreach (IParameterMenu sub in menu.Menus)
				ShowMenu(sub, indent + "  ");
		}

		private static void Menu(Project p)
		{
			Console.WriteLine("6. Menu of " + p.Function.Caption);
			ShowMenu(p.Reu.GetMenu(p.Function), "  ");
			Project other = new Project(p.Kernel.ProductID, DataStructureType.PST, FunctionID, FunctionRevision);
			foreach (DictionaryEntry e in other.Reu.GetActiveSettingGroupParameters(other.Ied))
				Show("active setting group parameter " + e.Key, e.Value.Equals(other.Function.GuidValue) ? other.Function.Caption : e.Value);
		}

		private static void LNs(Project p)
		{
			Console.WriteLine("7. Parameters and menus of the LN " + p.LN.Caption);
			string dir;
			foreach (IParameterTypeData data in p.Reu.GetParametersForLNs(p.LN, out dir))
				Show("parameter " + data.NativeName, data.Caption);
			Show("resources", dir);
			foreach (IParameterTypeData data in p.Reu.GetLanguageMappedParametersForLNs(p.LN, out dir))
				Show("language mapped parameter " + data.NativeName, data.Caption);
			Console.WriteLine("  menu:");
			ShowMenu(p.Reu.GetMenusForLNs(p.LN, out dir), "    ");
			Console.WriteLine("  language mapped menu:");
			ShowMenu(p.Reu.GetLanguageMappedMenusForLNs(p.LN, out dir), "    ");
		}

		private static void Descriptions(Project p)
		{
			Console.WriteLine("8. Descriptions and cultures");
			foreach (CultureInfo culture in p.Reu.GetSupportedCultures())
			{
				Hashtable texts = p.Reu.GetParameterDescriptions(culture, "IEC");
				Show("culture " + culture.Name, texts.Count + " texts, caption_StartValue = " + texts["caption_StartValue"]);
			}
			Hashtable events = p.Reu.GetCommunicationEventDescriptions(new CultureInfo("fi-FI"), "IEC");
			Show("event descriptions for fi-FI", events.Count + " texts, E1 = " + events["E1"]);
		}

		private static void Dispatchers(Project p)
		{
			Console.WriteLine("10. Dispatchers and interface versions");
			Show("parameter dispatcher", p.Reu.GetParameterDispatcher().GetType().FullName);
			Show("DR dispatcher", p.Reu.GetDRDispatcher().GetType().FullName);
			Show("signal monitoring dispatcher", p.Reu.GetSignalMonitoringDispatcher().GetType().FullName);
			Show("IED UM dispatcher", p.Reu.GetIEDUMDispatcher().GetType().FullName);
			Show("IED UM type data broker", p.Reu.GetIEDUMTypeDataBroker().GetType().FullName);
			Show("parameter type data interface", p.Reu.GetSelectedInterfaceVersion(p.Function));
			Show("parameter dispatcher interface", p.Reu.GetSelectedIPCMParameterDispatcherInterfaceVersion());
		}

		private static void Documents(Project p)
		{
			Console.WriteLine("11. Manuals");
			foreach (PCMDocumentVerb verb in p.Reu.GetDocumentVerbs(p.Ied))
				Show(verb.Caption, System.IO.Path.GetFileName(verb.Path));
		}

		private static void Protocols(Project p)
		{
			Console.WriteLine("12. Supported protocols");
			foreach (PCMProtocolDefinition protocol in p.Reu.SupportedProtocols)
				Show(protocol.Name, protocol.Priority + " " + protocol.Version + ", " + protocol.FileTransfer + ", " + protocol.ParameterAccess);
		}

		/// <summary>The item the grid's editor gives back when the user picks the item at pick.</summary>
		public static object Choose(EnumeratedValueList list, int pick)
		{
			Setting setting = new Setting();
			PropertyDescriptor property = TypeDescriptor.CreateProperty(typeof(Setting), TypeDescriptor.GetProperties(setting)["Choice"], new EnumeratedValuesAttribute(list));
			System.Drawing.Design.UITypeEditor editor = (System.Drawing.Design.UITypeEditor)property.GetEditor(typeof(System.Drawing.Design.UITypeEditor));
			PropertyGridContext grid = new PropertyGridContext(setting, property, pick);
			return editor.EditValue(grid, grid, setting.Choice);
		}

		private static void EnumeratedValues(Project p)
		{
			Console.WriteLine("13. Enumerated values");
			EnumeratedValueList list = new EnumeratedValueList();
			list.Add("Off", 0);
			list.Add("On", 1);
			Show("by index 1", list[1].Description);
			Show("by value 0", list[(object)0].Description);
			Show("by value 5", list[(object)5]);
			Show("grid shows", TypeDescriptor.GetConverter(typeof(EnumeratedValue)).ConvertToString(list[1]));
			Show("editor, user picks item 1", ((EnumeratedValue)Choose(list, 1)).Description);
			DynamicEnumeratedValuesAttribute revisions = new DynamicEnumeratedValuesAttribute(dso => Enum.GetNames(dso.GetPropertyValue("RevisionREU610").GetType()));
			Show("revisions of " + p.Ied.Caption, revisions.GetValues(p.Ied.Dso));
		}
	}
}
