/*
 * Runs REU610's import, export and wizard verbs against the SCL tools that the example host
 * registers, and checks each result in four places: the text Program.Run returns, the node tree,
 * the data objects' properties and the last entries of the shared PCMLog. xUnit builds a new
 * instance for each test, so the project and tools start fresh every time. PCMLog.Entries, the
 * wizard's AutoFinish flag and the temp folder are static or on disk, so they carry over between
 * tests.
 */
using System.IO;
using System.Linq;
using System.Resources;
using System.Xml;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Logging;
using ExampleHost;
using Xunit;
using REU = DRAVEVIO.PCM.ObjectTypes.FI.REU610;

namespace REU610.Tests
{
	/// <summary>Generate configuration: REU610's import and export verbs with the host's SCL tools, as the example host runs them.</summary>
	public class ImportTests
	{
		/// <summary>
		/// The data object structure is the structure a plain import works in; the PST test below
		/// switches the navigator to PST by itself.
		/// </summary>
		private Project p = new Project("PCM600", DataStructureType.DataObjects, Program.FunctionID, Program.FunctionRevision);
		/// <summary>
		/// The folder has a fixed name, so CreateDirectory returns the existing one, and every
		/// export in every run writes into it.
		/// </summary>
		private string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "REU610.ImportTests")).FullName;
		private SCLHandler handler;
		/// <summary>
		/// The assertions compare against the plug-in's own resource texts, so changing a text
		/// there does not break them.
		/// </summary>
		private static ResourceManager texts = new ResourceManager("REU610.Dyn_FIObjectTypeCommon", typeof(REU).Assembly);

		public ImportTests()
		{
			// The tools are registered in Kernel.Tools under "SCLImport" and "SCLHandler"; tests
			// that remove those keys do it after this step.
			handler = Program.AddSCLTools(p, folder);
		}

		private static string Names(IPCMNavigatorStructureObject nso)
		{
			// This gives child captions in tree order, for example "PHLPTOC, LD0".
			return string.Join(", ", nso.GetAllNodesOnObject().Select(n => n.Caption));
		}

		private string Import(IPCMNavigatorStructureObject nso)
		{
			return Program.Run(p, nso, "Generate configuration");
		}

		[Fact]
		public void WizardVerbFinishAndHiddenWizardImportRunTheImport()
		{
			// AutoFinish is static, so it stays set for the rest of the process.
			DRAVEVIO.PCM.PCMConfigurationWizard.PCMConfigurationWizard.AutoFinish = true;
			Assert.Equal("", Program.Run(p, p.Ied, "Configuration wizard"));
			Assert.Equal("PHLPTOC, LD0", Names(p.Ied));
			p.Kernel.Tools.Remove("SCLImport");
			Assert.EndsWith(texts.GetString("sclImportToolNotFound"), Program.Run(p, p.Ied, "WizardImport"));
			Assert.IsType<DRAVEVIO.FI.ConfigurationWizardAvanti.ConfigurationWizardAvanti>(p.Reu.GetConfigurationWizard());
		}

		[Fact]
		public void ImportCreatesTheIedFromTheShippedFileAndSetsIEDType()
		{
			// IEDType is given as a string, and SCLIedType is cleared so that only the import can
			// fill it in.
			p.Ied.Dso.SetPropertyValue("IEDType", "REU610");
			p.Ied.Dso.SetPropertyValue("SCLIedType", "");
			Assert.Equal("", Import(p.Ied));
			Assert.Equal(REU.REUType.REU610, p.Ied.Dso.GetPropertyValue("IEDType"));
			Assert.Equal("REU610", p.Ied.Dso.GetPropertyValue("SCLIedType"));
			// The logical device was added last. Its third LN's name joins prefix, lnClass and
			// inst, so PHLPTOC1 carries lnClass PTOC.
			IPCMNavigatorStructureObject ld = p.Ied.GetAllNodesOnObject().Last();
			Assert.Equal("LD0: LLN0, LPHD1, PHLPTOC1", ld.Caption + ": " + Names(ld));
			Assert.Equal("PTOC", ld.GetAllNodesOnObject()[2].Dso.GetPropertyValue("lnClass"));

			// Importing on the template node goes through SCLHandler: it adds one child per
			// LNodeType id, and the options of that call are the ones kept on the handler.
			IPCMNavigatorStructureObject templates = Program.Templates(p);
			Assert.Equal("", Import(templates));
			Assert.Equal("LLN0_1, LPHD_1, PTOC_1", Names(templates));
			Assert.Equal("PTOC", templates.GetAllNodesOnObject()[2].Dso.GetPropertyValue("lnClass"));
			Assert.Equal("Update, UseSCLNames, DontImportUnknown, only file treatment", handler.Options.ToString());
		}

		[Fact]
		public void ExportWritesTheIedAsAnSclFile()
		{
			Import(p.Ied);
			Assert.Equal("", Program.Run(p, p.Ied, "Export configuration"));
			XmlDocument doc = new XmlDocument();
			// The export names the file after the node caption, so the IED's caption is "REU610
			// 1".
			doc.Load(Path.Combine(folder, "REU610 1.cid"));
			XmlElement ied = doc.DocumentElement["IED"];
			Assert.Equal("REU610 1/REU610", ied.GetAttribute("name") + "/" + ied.GetAttribute("type"));
			// The IED has another child before LD0, and each child becomes an LDevice, so LD0 is
			// the second one.
			XmlElement ld = (XmlElement)ied.GetElementsByTagName("LDevice")[1];
			Assert.Equal("LD0", ld.GetAttribute("inst"));
			// The LLN0 node is written as an LN0 element but keeps its lnClass, so ChildNodes
			// holds LN0 and LN elements in tree order.
			Assert.Equal("LLN0 LPHD PTOC", string.Join(" ", ld.ChildNodes.Cast<XmlElement>().Select(e => e.GetAttribute("lnClass"))));
		}

		[Fact]
		public void FileWithoutIedNameIsReported()
		{
			Program.WriteCid("NoName", "");
			p.Ied.Dso.SetPropertyValue("ProtocolName", "NoName");
			Assert.Contains(texts.GetString("iedNameEmpty"), Import(p.Ied));
			// A failed import leaves only the child the project created.
			Assert.Equal(Program.FunctionID, Names(p.Ied));
		}

		[Fact]
		public void FileWithoutIedTypeIsReported()
		{
			Program.WriteCid("NoType", "REU610 2");
			string file = Path.GetDirectoryName(typeof(REU).Assembly.Location) + "/../../Communication/NoType/REU610_C.cid";
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			((XmlElement)doc.GetElementsByTagName("IED")[0]).RemoveAttribute("type");
			doc.Save(file);
			// An IED without SCLIedType, shown in the data object structure (where its protocol is read) and imported in PST.
			DataStructureObject ied = new DataStructureObject(DataStructureObjectType.Device);
			ied.AddProperty("IEDType", DataStructureObject.DefaultTable, "REU610");
			ied.AddProperty("RevisionREU610", DataStructureObject.DefaultTable, REU.REU610Revision.C);
			ied.AddProperty("ProtocolName", DataStructureObject.DefaultTable, "NoType");
			p.Bay.AddChild("REU610 2", ied, p.Reu);
			p.Kernel.PCMNavigator.Active = DataStructureType.PST;
			// The node constructor adds PST to the object's structure list. The import still
			// returns an empty text; the error goes to the log instead.
			Assert.Equal("", Import(new PCMNavigatorStructureObject(p.Kernel, DataStructureType.PST, "REU610 2", ied, p.Reu)));
			// After the colon comes the file's IED type, and the file has none.
			Assert.EndsWith("Fatal: " + texts.GetString("sclIedTypeNotValid") + ": ", (string)PCMLog.Entries[PCMLog.Entries.Count - 1]);
			Assert.Equal("REU610", ied.GetPropertyValue("IEDType"));
		}

		[Fact]
		public void MissingToolsAreReported()
		{
			p.Kernel.Tools.Remove("SCLImport");
			p.Kernel.Tools.Remove("SCLHandler");
			// When both tools are missing, the import reports three resource texts joined in this
			// exact format.
			Assert.Equal(texts.GetString("import") + ": " + texts.GetString("operationWasCanceled") + " " + texts.GetString("sclImportToolNotFound"), Import(p.Ied));
			Assert.Contains(texts.GetString("sclHandlerNotFound"), Program.Run(p, p.Ied, "Export configuration"));
			Assert.Contains(texts.GetString("sclHandlerNotFound"), Import(Program.Templates(p)));
			Assert.Equal(Program.FunctionID, Names(p.Ied));
		}
	}
}
