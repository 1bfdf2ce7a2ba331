// Example host: generate configuration, REU610's import and export verbs with the host's
// SCL tools, on the shipped .cid, on one without IED name and with the tools missing. The user of
// this host closes each message box as it opens; Mono's message box form keeps its text.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.ObjectTypes.FI;
using DRAVEVIO.PCM.PCMInterfaces;

namespace ExampleHost
{
	public static partial class Program
	{
		private static FieldInfo messageText = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic).GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);

		public static SCLHandler AddSCLTools(Project p, string exportFolder)
		{
			p.Kernel.Tools["SCLImport"] = new SCLImport();
			return (SCLHandler)(p.Kernel.Tools["SCLHandler"] = new SCLHandler { Folder = exportFolder });
		}

		/// <summary>A project of its own in the data object structure, where the import works, with the SCL tools.</summary>
		private static Project WithSCLTools()
		{
			Project p = new Project("PCM600", DataStructureType.DataObjects, FunctionID, FunctionRevision);
			AddSCLTools(p, Path.GetTempPath());
			return p;
		}

		/// <summary>Picks the node's verb with that caption; returns "caption: text" of the message boxes shown.</summary>
		public static string Run(Project p, IPCMNavigatorStructureObject nso, string verbCaption)
		{
			ArrayList shown = new ArrayList();
			Timer timer = new Timer { Interval = 50 };
			timer.Tick += delegate
			{
				foreach (Form form in new ArrayList(Application.OpenForms))
					if (form.GetType().DeclaringType == typeof(MessageBox))
					{
						shown.Add(form.Text + ": " + messageText.GetValue(form));
						form.Close();
					}
			};
			timer.Start();
			foreach (PCMVerb verb in p.Reu.GetVerbs(nso))
				if (verb.Caption == verbCaption)
					verb.PerformClick(nso);
			timer.Dispose();
			return string.Join(" / ", (string[])shown.ToArray(typeof(string))).Replace("\n\n", " ");
		}

		/// <summary>The IED's node in the data type template structure, which becomes the active one.</summary>
		public static PCMNavigatorStructureObject Templates(Project p)
		{
			p.Kernel.PCMNavigator.Active = DataStructureType.DataTypeTemplates;
			return new PCMNavigatorStructureObject(p.Kernel, DataStructureType.DataTypeTemplates, p.Ied.Caption, p.Ied.Dso, p.Reu);
		}

		/// <summary>Installs the shipped SPA file, its IED renamed, as the file of another protocol.</summary>
		public static void WriteCid(string protocol, string iedName)
		{
			string folder = Path.GetDirectoryName(typeof(REU610).Assembly.Location) + "/../../Communication/";
			XmlDocument doc = new XmlDocument();
			doc.Load(folder + "SPA/REU610_C.cid");
			doc.GetElementsByTagName("IED")[0].Attributes["name"].Value = iedName;
			doc.Save(Directory.CreateDirectory(folder + protocol).FullName + "/REU610_C.cid");
		}

		private static void ImportExport()
		{
			Console.WriteLine("14. Generate configuration: SCL import and export (messages after the colon)");
			Project p = WithSCLTools();
			SCLHandler handler = (SCLHandler)p.Kernel.Tools["SCLHandler"];
			p.Ied.Dso.SetPropertyValue("SCLIedType", "");
			p.Ied.Dso.SetPropertyValue("IEDType", "REU610");
			Show("import into " + p.Ied.Caption, Run(p, p.Ied, "Generate configuration"));
			Show("IEDType \"REU610\" became", p.Ied.Dso.GetPropertyValue("IEDType").GetType().Name + "." + p.Ied.Dso.GetPropertyValue("IEDType"));
			Show("LNs of LD0", string.Join(", ", Array.ConvertAll(p.Ied.GetAllNodesOnObject()[1].GetAllNodesOnObject(), n => n.Caption)));
			Show("export to " + handler.Folder + p.Ied.Caption + ".cid", Run(p, p.Ied, "Export configuration"));
			PCMNavigatorStructureObject templates = Templates(p);
			Show("import of the data type templates", Run(p, templates, "Generate configuration"));
			Show("with options", handler.Options);
			Show("LN types", string.Join(", ", Array.ConvertAll(templates.GetAllNodesOnObject(), n => n.Caption + " " + n.Dso.GetPropertyValue("lnClass"))));
			p.Kernel.PCMNavigator.Active = DataStructureType.DataObjects;
			WriteCid("NoName", "");
			p.Ied.Dso.SetPropertyValue("ProtocolName", "NoName");
			Show("import of a file without IED name", Run(p, p.Ied, "Generate configuration"));
			p.Ied.Dso.SetPropertyValue("ProtocolName", "SPA");
			p.Kernel.Tools.Remove("SCLImport");
			p.Kernel.Tools.Remove("SCLHandler");
			Show("import without SCLImport", Run(p, p.Ied, "Generate configuration"));
			Show("export without SCLHandler", Run(p, p.Ied, "Export configuration"));
			Show("template import without SCLHandler", Run(p, templates, "Generate configuration"));
		}
	}
}
