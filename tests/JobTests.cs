/*
 * These xUnit tests drive the REU object type through a Project from the example host and check
 * what each of its jobs returns on the package data. The jobs covered are verbs, accepted parents,
 * creation hooks, property changes, parameter and menu loading, language texts, dispatchers,
 * document verbs and enumerated values. xUnit builds a new class instance for each test, so every
 * test starts from its own project. Two tests write, rename or move files in the package folders
 * two levels above the assembly, and restore them in finally blocks. Log checks search the
 * process-wide PCMLog.Entries with Contains, or read its last entry, because other tests also
 * write to it.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.ObjectTypes.FI.REU;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools;
using DRAVEVIO.PCM.ProjectDataServer;
using DRAVEVIO.PCM.Utility.Logging;
using ExampleHost;
using Xunit;
using REU = DRAVEVIO.PCM.ObjectTypes.FI.REU610;

namespace REU610.Tests
{
	/// <summary>Each job of REU610 as the example host runs it on the shipped package data.</summary>
	public class JobTests
	{
		/// <summary>
		/// The project is built from a tool name, the PST structure and the host's function ID and
		/// revision, and it gives the tests their Reu, Ied, Bay, Function and LN objects.
		/// </summary>
		private Project p = new Project("PCM600", DataStructureType.PST, Program.FunctionID, Program.FunctionRevision);

		/// <summary>
		/// Joins the captions in collection order and marks each invisible verb with " (hidden)",
		/// so a single string comparison checks order, captions and visibility together.
		/// </summary>
		private static string Verbs(PCMVerbCollection verbs)
		{
			return string.Join(", ", verbs.Cast<PCMVerb>().Select(v => v.Caption + (v.Visible ? "" : " (hidden)")));
		}

		[Fact]
		public void VerbsDependOnProductAndStructure()
		{
			// The same verbs differ by setup: with the first tool name, removing the PST structure
			// drops the hidden generate verb, and a different tool name keeps only generate, now
			// visible, and export.
			Assert.Equal("Generate configuration (hidden), Configuration wizard, WizardImport (hidden), Export configuration", Verbs(p.Reu.GetVerbs(p.Ied)));
			Project plain = new Project("PCM600", DataStructureType.NoDefinedType, Program.FunctionID, Program.FunctionRevision);
			Assert.Equal("Configuration wizard, WizardImport (hidden), Export configuration", Verbs(plain.Reu.GetVerbs(plain.Ied)));
			Project other = new Project("OtherTool", DataStructureType.PST, Program.FunctionID, Program.FunctionRevision);
			Assert.Equal("Generate configuration, Export configuration", Verbs(other.Reu.GetVerbs(other.Ied)));
		}

		[Fact]
		public void AcceptedParentsDependOnStructure()
		{
			// Parents are answered per structure type: three object types without a defined
			// structure, only Bay under PST, null for DataObjects, while the by-name query still
			// lists the subnetwork caption.
			Assert.Equal(new[] { DataStructureObjectType.CommunicationEquipment, DataStructureObjectType.Subnetwork, DataStructureObjectType.Device }, p.Reu.GetAcceptedParentsByType(DataStructureType.NoDefinedType));
			Assert.Equal(new[] { DataStructureObjectType.Bay }, p.Reu.GetAcceptedParentsByType(DataStructureType.PST));
			Assert.Null(p.Reu.GetAcceptedParentsByType(DataStructureType.DataObjects));
			Assert.Contains("SPA Subnetwork", p.Reu.GetAcceptedParentsByName(DataStructureType.DataObjects));
		}

		[Fact]
		public void ObjectCreateTakesTheKernelThenSetsTheSpaValue()
		{
			// A fresh REU is used instead of the project's, so the test can see that ObjectTools
			// stays null until ObjectCreate has run.
			REU reu = new REU();
			Assert.Null(reu.ObjectTools);
			// The BeforePersisted phase fills ObjectTools but leaves the property at 0; only the
			// AfterPersisted call that follows sets it to 1, so the two phases must run in this
			// order.
			reu.ObjectCreate(p.Bay, p.Ied, HookPhase.BeforePersisted);
			Assert.Equal("PST", reu.ObjectTools[0]);
			Assert.Equal(0, p.Ied.Dso.GetPropertyValue("PwdCloseSpaParamValue"));
			reu.ObjectCreate(p.Bay, p.Ied, HookPhase.AfterPersisted);
			Assert.Equal(1, p.Ied.Dso.GetPropertyValue("PwdCloseSpaParamValue"));
			// Every one of the four child checks must refuse the function, because the combined OR
			// is asserted false.
			Assert.False(reu.AcceptChildDelete(p.Function) || reu.AcceptChildMove(p.Function) || reu.AcceptChildCaptionChange(p.Function) || reu.AcceptChildCopy(p.Function));
		}

		[Fact]
		public void IedTypeChangeIsParsedOrResetAndCopiedToSclIedType()
		{
			// The raw string is stored first and then reported through PropertyChange, which
			// replaces it with the parsed enum value.
			IDataStructureObject dso = p.Ied.Dso;
			dso.SetPropertyValue("IEDType", "reu610");
			p.Reu.PropertyChange("", "IEDType", null, "reu610", p.Ied);
			Assert.Equal(REU.REUType.REU610, dso.GetPropertyValue("IEDType"));
			// With both properties emptied, the empty string cannot be parsed, so the value is
			// reset to the REU610 enum and a log entry names the invalid value.
			dso.SetPropertyValue("IEDType", "");
			dso.SetPropertyValue("SCLIedType", "");
			p.Reu.PropertyChange("", "IEDType", null, "", p.Ied);
			Assert.Equal(REU.REUType.REU610, dso.GetPropertyValue("IEDType"));
			Assert.Contains(PCMLog.Entries.Cast<string>(), e => e.EndsWith(" is not a valid value for property IED type"));
			// Passing the enum itself as the new value copies its name into SCLIedType, which was
			// emptied above.
			p.Reu.PropertyChange("", "IEDType", null, REU.REUType.REU610, p.Ied);
			Assert.Equal("REU610", dso.GetPropertyValue("SCLIedType"));
		}

		[Fact]
		public void ParametersComeFromTheFunctionFileWithTheirTexts()
		{
			// A fresh data server receives the loaded parameters, and the names come back in the
			// order asserted here.
			ParameterDataServer server = new ParameterDataServer();
			IParameterTypeData[] parameters = Program.LoadParameters(p, server);
			Assert.Equal(new[] { "Operation", "StartValue", "OperateDelay", "ActiveGroup" }, parameters.Select(d => d.NativeName));
			IParameterTypeData start = parameters[1];
			Assert.Equal("Start value", start.Caption);
			Assert.Equal(ParameterType.NUMERIC, start.Type);
			// For StartValue the minimum is 0.1, the maximum 5 and the step 0.01, read from the
			// function file together with its unit and setting group.
			Assert.Equal(new[] { 0.1, 5, 0.01 }, new[] { start.MinimumValue, start.MaximumValue, start.Step });
			Assert.Equal("xIn", start.Unit);
			Assert.Equal("1", start.OwnerSettingGroup);
			Assert.Equal("ms", parameters[2].Unit);
			Assert.Equal(IEDAccess.READWRITE, start.Access[0].Access);
			Assert.Equal("Setting group 2", parameters[3].ValueChoice[1].Description);
			// Setting Operation to "0" in the server changes StartValue's first access row from
			// READWRITE to INVISIBLE, so access is worked out from current values, not fixed at
			// load time.
			server.SetValue(p.Function, "Operation", "0");
			Assert.Equal(IEDAccess.INVISIBLE, start.Access[0].Access);

			// The same file with no whitespace between its elements reads alike.
			Func<string, string> read = revision =>
			{
				// The revision chooses which file suffix is read: "1" reads the shipped files, "0"
				// reads the copies written below.
				Project project = new Project("PCM600", DataStructureType.PST, Program.FunctionID, revision);
				// The summary covers name, caption, limits, unit, first access row and choice
				// count, so any difference caused by whitespace shows up in one string.
				return string.Join("; ", Program.LoadParameters(project, new ParameterDataServer()).Select(d => d.NativeName + " " + d.Caption + " " + d.MinimumValue + ".." + d.MaximumValue + " " + d.Unit + " " + d.Access[0].Access + " " + d.ValueChoice.Length));
			};
			// Parameter files are found two folders above the assembly location, the same layout
			// the loader is expected to read.
			string folder = Path.Combine(Path.GetDirectoryName(typeof(REU).Assembly.Location), "..", "..", "Parameters");
			string texts = Path.Combine(folder, "Language Support", "en", "IEC");
			// The regex removes all whitespace between a closing and an opening tag of the
			// revision 1 file and saves the result as revision 0.
			File.WriteAllText(Path.Combine(folder, "PHLPTOC_0.xml"), Regex.Replace(File.ReadAllText(Path.Combine(folder, "PHLPTOC_1.xml")), @">\s+<", "><"));
			// The text resources are copied too, so that revision 0 captions resolve to the same
			// texts; true overwrites a copy left by an earlier run.
			File.Copy(Path.Combine(texts, "PHLPTOC_1.resources"), Path.Combine(texts, "PHLPTOC_0.resources"), true);
			try
			{
				Assert.Equal(read("1"), read("0"));
			}
			finally
			{
				// Deleting in finally keeps the revision 0 files from leaking into later runs even
				// when the assertion fails.
				File.Delete(Path.Combine(folder, "PHLPTOC_0.xml"));
				File.Delete(Path.Combine(texts, "PHLPTOC_0.resources"));
			}
		}

		[Fact]
		public void FunctionWithoutParameterFileGivesNullAndTheInvalidPathMessage()
		{
			// A function ID with no parameter file makes both GetParameters and GetMenu return
			// null, and the log entry names the expected file.
			Project missing = new Project("PCM600", DataStructureType.PST, "PHIPTOC", "1");
			Assert.Null(missing.Reu.GetParameters(missing.Function));
			Assert.Null(missing.Reu.GetMenu(missing.Function));
			Assert.Contains(PCMLog.Entries.Cast<string>(), e => e.Contains("The parameter description file was not found: ") && e.Contains("PHIPTOC_1.xml"));
		}

		[Fact]
		public void MenuTreeAndActiveSettingGroupParameters()
		{
			// On the IED the ActiveGroup entry points at the function's GUID; on a bay there is no
			// such map and the result is null.
			Assert.Equal(p.Function.GuidValue, p.Reu.GetActiveSettingGroupParameters(p.Ied)["ActiveGroup"]);
			Assert.Null(p.Reu.GetActiveSettingGroupParameters(p.Bay));
			IParameterMenu menu = p.Reu.GetMenu(p.Function);
			Assert.Equal("Three-phase non-directional overcurrent protection, low stage", ((PST.ParameterMenu)menu).Caption);
			Assert.Equal(new[] { "Settings", "Control setting" }, menu.Menus.Select(m => m.Name));
			// The second child of the Settings menu links to the StartValue parameter by its
			// native name.
			Assert.Equal("StartValue", menu.Menus[0].Menus[1].LinkedParameter);
		}

		[Fact]
		public void LnParametersAndMenusWithAndWithoutLanguageMapping()
		{
			string dir;
			// The plain LN call returns text IDs as captions and gives the language folder through
			// the out argument; the language-mapped calls replace those IDs with the English
			// texts.
			Assert.Equal("caption_StartValue", p.Reu.GetParametersForLNs(p.LN, out dir)[1].Caption);
			Assert.EndsWith(Path.Combine("Language Support", "en", "IEC"), dir);
			Assert.Equal("Start value", p.Reu.GetLanguageMappedParametersForLNs(p.LN, out dir)[1].Caption);
			Assert.Equal("menu_settings", ((PST.ParameterMenu)p.Reu.GetMenusForLNs(p.LN, out dir).Menus[0]).Caption);
			Assert.Equal("Settings", ((PST.ParameterMenu)p.Reu.GetLanguageMappedMenusForLNs(p.LN, out dir).Menus[0]).Caption);
			// On a function node rather than an LN, the menu call returns null but the parameter
			// call throws.
			Assert.Null(p.Reu.GetMenusForLNs(p.Function, out dir));
			Assert.Throws<Exception>(() => p.Reu.GetParametersForLNs(p.Function, out dir));
		}

		[Fact]
		public void DescriptionsForShippedAndUnknownCultures()
		{
			// Sorting the names makes the check independent of the order in which cultures are
			// returned.
			Assert.Equal(new[] { "en", "fi" }, p.Reu.GetSupportedCultures().Cast<CultureInfo>().Select(c => c.Name).OrderBy(n => n));
			Assert.Equal("Havahtumisarvo", p.Reu.GetParameterDescriptions(new CultureInfo("fi-FI"), "IEC")["caption_StartValue"]);
			// A culture with no shipped texts, here German, falls back to the English text.
			Assert.Equal("Start value", p.Reu.GetParameterDescriptions(new CultureInfo("de-DE"), "IEC")["caption_StartValue"]);
			Hashtable events = p.Reu.GetCommunicationEventDescriptions(new CultureInfo("de-DE"), "ANSI");
			Assert.Equal("Start signal activated", events["E1"]);
			// An event text that contains an '=' sign keeps it in the value.
			Assert.Equal("Event text with a=sign", events["E52"]);
		}

		[Fact]
		public void DispatchersAndInterfaceVersions()
		{
			Assert.IsType<DRAVEVIO.FI.ParameterDispatcher.ParameterDispatcher>(p.Reu.GetParameterDispatcher());
			Assert.IsType<DRAVEVIO.PCM.DRCON.DRCommDispatcherASerie>(p.Reu.GetDRDispatcher());
			Assert.IsType<DRAVEVIO.FI.SignalMonitoringDispatcher.SignalMonitoringDispatcher>(p.Reu.GetSignalMonitoringDispatcher());
			Assert.IsType<DRAVEVIO.FI.IEDUMDispathcerAvanti.IEDUMDispatcher>(p.Reu.GetIEDUMDispatcher());
			Assert.IsType<DRAVEVIO.FI.IEDUMDispathcerAvanti.IEDUMTypeDataBroker>(p.Reu.GetIEDUMTypeDataBroker());
			Assert.Equal(ParameterTypeDataInterfaceVersion.InterfaceVersion2, p.Reu.GetSelectedInterfaceVersion(p.Function));
			// Two separate interface versions are selected: version 2 for the parameter type data
			// of the function and version 1 for the parameter dispatcher.
			Assert.Equal(DRAVEVIO.PCM.PCMInterfaces.Tools.PST.IPCMParameterDispatcherInterfaceVersion.InterfaceVersion1, p.Reu.GetSelectedIPCMParameterDispatcherInterfaceVersion());
		}

		[Fact]
		public void ManualsAreFoundByNameOrNoManualsIsReported()
		{
			PCMDocumentVerbCollection verbs = p.Reu.GetDocumentVerbs(p.Ied);
			// Document verbs come from the files in the Documents folder, checked here by file
			// name in the returned order.
			Assert.Equal(new[] { "FI_ConnPack_REU610.pdf", "RE_610_IM_752265ENe.pdf", "REU610_OM_755770ENb_IEC.pdf", "REU610_TRM_755769ENb_IEC.pdf" }, verbs.Cast<PCMDocumentVerb>().Select(v => Path.GetFileName(v.Path)));
			string documents = Path.Combine(Path.GetDirectoryName(typeof(REU).Assembly.Location), "..", "..", "Documents");
			// Moving the folder away makes the call return no verbs and log a message; finally
			// moves it back so other tests still find the documents.
			Directory.Move(documents, documents + ".away");
			try
			{
				Assert.Empty(p.Reu.GetDocumentVerbs(p.Ied));
				Assert.StartsWith("NoPersistance: No manuals", (string)PCMLog.Entries[PCMLog.Entries.Count - 1]);
			}
			finally
			{
				Directory.Move(documents + ".away", documents);
			}
		}

		[Fact]
		public void SpaIsTheOnlyProtocol()
		{
			// Single throws unless exactly one protocol is listed.
			Assert.Equal("SPA", p.Reu.SupportedProtocols.Single().Name);
		}

		[Fact]
		public void EnumeratedValuesAreFoundShownAndChosen()
		{
			EnumeratedValueList list = new EnumeratedValueList();
			list.Add("Off", 0);
			list.Add("On", 1);
			Assert.Equal("On", list[1].Description);
			// The object cast picks the value-keyed indexer: value 0 gives Off and the unknown
			// value 5 gives null.
			Assert.Equal("Off", list[(object)0].Description);
			Assert.Null(list[(object)5]);
			// The type converter shows an enumerated value as its description.
			Assert.Equal("On", System.ComponentModel.TypeDescriptor.GetConverter(typeof(EnumeratedValue)).ConvertToString(list[1]));
			// Choose returns the same list item instance, not an equal copy.
			Assert.Same(list[1], Program.Choose(list, 1));
			// The attribute computes its values from the object when asked, here its current
			// SCLIedType.
			DynamicEnumeratedValuesAttribute revisions = new DynamicEnumeratedValuesAttribute(dso => new[] { dso.GetPropertyValue("SCLIedType").ToString() });
			Assert.Equal(new[] { "REU610" }, revisions.GetValues(p.Ied.Dso));
		}
	}
}
