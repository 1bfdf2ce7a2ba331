// Stand-ins for the host program's SCL tools: "SCLImport" brings an IED of an SCL file (.cid) into
// the data object structure; "SCLHandler" brings the file's data type templates into the data type
// template structure and writes a node out as an SCL file. Plain stand-ins over System.Xml.
using System;
using System.IO;
using System.Xml;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.SCLHandlerCommon;

namespace DRAVEVIO.PCM.PCMInterfaces
{
	public static class SCL
	{
		public const string Namespace = "http://www.iec.ch/61850/2003/SCL";
		// The attributes of an LN that the import keeps as properties and the export writes back.
		public static readonly string[] LNAttributes = { "prefix", "lnClass", "inst", "lnType" };

		public static XmlNamespaceManager Load(string file, XmlDocument doc)
		{
			doc.XmlResolver = null;
			doc.Load(file);
			XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
			ns.AddNamespace("scl", Namespace);
			return ns;
		}

		public static void Set(IPCMNavigatorStructureObject nso, string name, object value)
		{
			DataStructureObject dso = (DataStructureObject)nso.Dso;
			if (dso.HasProperty(name))
				dso.SetPropertyValue(name, value);
			else
				dso.AddProperty(name, DataStructureObject.DefaultTable, value);
		}

		// Finds a child by name before creating it, so a new import updates an earlier one.
		public static PCMNavigatorStructureObject Child(IPCMNavigatorStructureObject parent, string name, string typeName, DataStructureObjectType type)
		{
			foreach (PCMNavigatorStructureObject child in parent.GetAllNodesOnObject())
				if (child.Name == name)
					return child;
			return ((PCMNavigatorStructureObject)parent).AddChild(name, new DataStructureObject(type), new PCMPlainObjectType(typeName, type));
		}
	}

	public class SCLImport : ISCLImport
	{
		/// <summary>Creates the named IED's logical devices and nodes under nso and sets its SCLIedType.</summary>
		public void Import(string sclFileName, string iedName, IPCMNavigatorStructureObject nso)
		{
			XmlDocument doc = new XmlDocument();
			XmlNamespaceManager ns = SCL.Load(sclFileName, doc);
			XmlElement ied = null;
			foreach (XmlElement e in doc.SelectNodes("/scl:SCL/scl:IED", ns))
				ied = e.GetAttribute("name") == iedName ? e : ied;
			if (ied == null)
				throw new ArgumentException("No IED " + iedName + " in " + sclFileName);
			SCL.Set(nso, "SCLIedType", ied.GetAttribute("type"));
			foreach (XmlElement ld in ied.SelectNodes("scl:AccessPoint/scl:Server/scl:LDevice", ns))
			{
				PCMNavigatorStructureObject device = SCL.Child(nso, ld.GetAttribute("inst"), "Function", DataStructureObjectType.Function);
				foreach (XmlElement ln in ld.SelectNodes("scl:LN0|scl:LN", ns))
				{
					PCMNavigatorStructureObject node = SCL.Child(device, ln.GetAttribute("prefix") + ln.GetAttribute("lnClass") + ln.GetAttribute("inst"), "LN", DataStructureObjectType.LN);
					foreach (string a in SCL.LNAttributes)
						SCL.Set(node, a, ln.GetAttribute(a));
				}
			}
		}
	}

	public class SCLHandler : IPCMSCLHandler
	{
		// Where ExportSCL writes <node caption>.cid, and the options of the last import that had any.
		public string Folder;
		public SCLImportOptions Options;

		public void ImportSCL(IPCMNavigatorStructureObject nso, string sclFileName, SCLImportOptions options)
		{
			Options = options;
			ImportSCL(nso, sclFileName);
		}

		/// <summary>Creates a child per LNodeType of the file, with its lnClass, and sets SCLIedType.</summary>
		public void ImportSCL(IPCMNavigatorStructureObject nso, string sclFileName)
		{
			XmlDocument doc = new XmlDocument();
			XmlNamespaceManager ns = SCL.Load(sclFileName, doc);
			SCL.Set(nso, "SCLIedType", ((XmlElement)doc.SelectSingleNode("/scl:SCL/scl:IED", ns)).GetAttribute("type"));
			foreach (XmlElement type in doc.SelectNodes("/scl:SCL/scl:DataTypeTemplates/scl:LNodeType", ns))
				SCL.Set(SCL.Child(nso, type.GetAttribute("id"), "LNodeType", DataStructureObjectType.ApplicationObject), "lnClass", type.GetAttribute("lnClass"));
		}

		/// <summary>Writes an IED named after the node: a logical device per child, an LN per grandchild from SCL.</summary>
		public void ExportSCL(IPCMNavigatorStructureObject nso)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement ied = Add(Add(doc, "SCL"), "IED");
			ied.SetAttribute("name", nso.Caption);
			ied.SetAttribute("type", nso.Dso.GetPropertyValue("SCLIedType").ToString());
			XmlElement server = Add(Add(ied, "AccessPoint"), "Server");
			foreach (IPCMNavigatorStructureObject device in nso.GetAllNodesOnObject())
			{
				XmlElement ld = Add(server, "LDevice");
				ld.SetAttribute("inst", device.Caption);
				foreach (IPCMNavigatorStructureObject ln in device.GetAllNodesOnObject())
					if (ln.Dso.HasProperty("lnClass"))
					{
						XmlElement e = Add(ld, ln.Dso.GetPropertyValue("lnClass").Equals("LLN0") ? "LN0" : "LN");
						foreach (string a in SCL.LNAttributes)
							e.SetAttribute(a, ln.Dso.GetPropertyValue(a).ToString());
					}
			}
			doc.Save(Path.Combine(Folder, nso.Caption + ".cid"));
		}

		private static XmlElement Add(XmlNode parent, string name)
		{
			return (XmlElement)parent.AppendChild((parent.OwnerDocument ?? (XmlDocument)parent).CreateElement(name, SCL.Namespace));
		}
	}
}
