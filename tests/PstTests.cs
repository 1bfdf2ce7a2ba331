/*
 * These tests pin down the PST library rules that the REU parameter and menu jobs use: leaf and
 * node conditions in ConditionResolver, parameter XML read by ParameterData and ParameterReader,
 * access rows, cases, dependency events and MenuBuilder. Short XML fragments are wrapped in a
 * commonSA element that carries the namespace declaration, so each test writes only the part it
 * checks. The constructor loads the function's parameters into the server first, so conditions can
 * read Operation = 1 and OperateDelay = 40. Each test gets its own project and server.
 */
using System;
using System.Linq;
using System.Xml;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.ProjectDataServer;
using ExampleHost;
using PST;
using Xunit;

namespace REU610.Tests
{
	/// <summary>The rules of the PST library that the REU610 parameter and menu jobs rest on.</summary>
	public class PstTests
	{
		/// <summary>
		/// Every fragment carries this declaration so that the commonSA prefix resolves; without it
		/// the XML would not parse.
		/// </summary>
		private const string Ns = "xmlns:commonSA=\"urn:commonSA\"";
		private Project p = new Project("PCM600", DataStructureType.PST, Program.FunctionID, Program.FunctionRevision);
		/// <summary>
		/// The constructor, the helpers and the resolvers of one test all share this server, so
		/// values set through it are the values conditions see.
		/// </summary>
		private ParameterDataServer server = new ParameterDataServer();

		public PstTests()
		{
			// Operation = 1 and OperateDelay = 40 (range 40..200000) on the function.
			Program.LoadParameters(p, server);
		}

		/// <summary>
		/// Compares OperateDelay (40) either with the literal value or with an attribute of
		/// refParameter.
		/// </summary>
		private bool Leaf(string oper, string value, string refParameter = null, string refAttr = null)
		{
			return new ConditionResolver(p.Function, "OperateDelay", oper, value, refParameter, refAttr, server, true).IsConditionTrue();
		}

		/// <summary>
		/// Worked on 40 (binary 101000): BWAND 8 leaves 8, true, and BWAND 2 leaves 0, false. BWAND
		/// 300 also leaves 40, yet the case is false, so a nonzero AND alone does not pass. An
		/// unknown operator such as =~ gives false.
		/// </summary>
		[Theory]
		[InlineData("==", "40", true)]
		[InlineData("==", "41", false)]
		[InlineData("!=", "41", true)]
		[InlineData("<", "41", true)]
		[InlineData(">", "41", false)]
		[InlineData("<=", "40", true)]
		[InlineData(">=", "41", false)]
		[InlineData("BWAND", "8", true)]
		[InlineData("BWAND", "2", false)]
		[InlineData("BWAND", "300", false)]
		[InlineData("=~", "40", false)]
		public void SimpleConditionOperators(string oper, string value, bool expected)
		{
			Assert.Equal(expected, Leaf(oper, value));
		}

		[Fact]
		public void ConditionAgainstAnotherParametersLimitsAndUnknownParameter()
		{
			// Comparing against a reference attribute ignores the literal: min is 40, so 40 == 40;
			// max is 200000, so 40 < 200000; with no attribute the reference's value 40 is used
			// instead of "x".
			Assert.True(Leaf("==", null, "OperateDelay", "min"));
			Assert.True(Leaf("<", "", "OperateDelay", "max"));
			Assert.True(Leaf("==", "x", "OperateDelay", null));
			// A parameter the server does not hold makes the condition false rather than throwing.
			Assert.False(new ConditionResolver(p.Function, "NoSuchParameter", "==", "0", null, null, server, true).IsConditionTrue());
			PCMNavigatorStructureObject function;
			// Starting from an IedRevision unit, the resolver still finds Mode = 1 in the function
			// nested under the LN node.
			Assert.True(new ConditionResolver(UnitWithNestedMode(DataStructureObjectType.IedRevision, out function), "Mode", "==", "1", null, null, server, false).IsConditionTrue());
		}

		/// <summary>A unit of the given type whose function, under a non-function node, holds Mode = 1.</summary>
		private PCMNavigatorStructureObject UnitWithNestedMode(DataStructureObjectType type, out PCMNavigatorStructureObject function)
		{
			// The unit node is built directly on the project's kernel, outside the project tree.
			PCMNavigatorStructureObject unit = new PCMNavigatorStructureObject(p.Kernel, DataStructureType.PST, "Unit", new DataStructureObject(type), new PCMPlainObjectType("Unit", type));
			function = unit.AddChild("Group", new DataStructureObject(DataStructureObjectType.LN), new PCMPlainObjectType("Group", DataStructureObjectType.LN))
				.AddChild("F2", new DataStructureObject(DataStructureObjectType.Function), new PCMPlainObjectType("Function", DataStructureObjectType.Function));
			// Loads one parameter, Mode with value 1, onto the nested function so that conditions
			// can find it through the unit.
			server.Load(function, new IParameterTypeData[] { Read(null, "<commonSA:AttributeName>Mode</commonSA:AttributeName><commonSA:Value>1</commonSA:Value>") });
			return unit;
		}

		/// <summary>A parameter that is not an edited one.</summary>
		private class PlainParameter : IParameter
		{
			/// <summary>
			/// The empty accessors drop every subscription, so the class only supplies an owner and
			/// a server.
			/// </summary>
			public event ParameterEventHandler parameterChanged { add { } remove { } }
			public IPCMNavigatorStructureObject Owner { get; set; }
			public IParameterDataServer ParameterDataServer { get; set; }
			public IParameterTypeData TypeData { get { return null; } }
			public object GetValue() { return null; }
		}

		[Fact]
		public void TypeDataFollowsADependencyUnderANonFunctionNodeAndTakesANewParameter()
		{
			PCMNavigatorStructureObject function;
			PCMNavigatorStructureObject ied = UnitWithNestedMode(DataStructureObjectType.Device, out function);
			// The case count "1" means one case, guarded by the condition Mode == 1.
			ParameterData data = Read("1", "<commonSA:Case><commonSA:Condition type=\"leaf\" parameter=\"Mode\" operator=\"==\" value=\"1\"/></commonSA:Case>");
			// The owner is the unit, not the function, so the dependency on Mode has to be found
			// through the nested function.
			data.Parameter = new PlainParameter { Owner = ied, ParameterDataServer = server };
			string changedBy = null;
			data.typeDataChanged += (typeData, by) => changedBy = by;
			// Changing Mode raises typeDataChanged, with the name of the parameter that caused it.
			server.SetValue(function, "Mode", "0");
			Assert.Equal("Mode", changedBy);

			ParameterData plain = Read(null, "<commonSA:Values type=\"Numerical\"/>");
			plain.Parameter = data.Parameter;
			// Assigning the same parameter a second time still leaves the type readable as
			// NUMERIC.
			plain.Parameter = data.Parameter;
			Assert.Equal(ParameterType.NUMERIC, plain.Type);
		}

		private bool Node(string oper, int childCount, string children)
		{
			// Builds a node condition from an operator, a child count and the XML of the children.
			return new ConditionResolver(p.Function, childCount, "0", oper, children, server, true).IsConditionTrue();
		}

		private static string Cond(string oper, string value)
		{
			// A leaf on Operation, which is 1 after loading; the trailing space separates sibling
			// children.
			return "<commonSA:Condition " + Ns + " type=\"leaf\" parameter=\"Operation\" operator=\"" + oper + "\" value=\"" + value + "\"/> ";
		}

		[Fact]
		public void NodeConditionsAndOrNot()
		{
			// With Operation 1, == 1 and != 0 both hold, so AND is true; NOT of == 0 (false) is
			// true.
			Assert.True(Node("AND", 2, Cond("==", "1") + Cond("!=", "0")));
			Assert.False(Node("AND", 2, Cond("==", "1") + Cond("==", "0")));
			Assert.True(Node("OR", 2, Cond("==", "0") + Cond("==", "1")));
			Assert.True(Node("NOT", 1, Cond("==", "0")));
			string nested = "<commonSA:Condition " + Ns + " type=\"node\" operator=\"NOT\" childCount=\"1\">" + Cond("==", "1") + "</commonSA:Condition> ";
			// The nested NOT(== 1) is false and == 0 is false, so the OR is false.
			Assert.False(Node("OR", 2, nested + Cond("==", "0")));
			// NOT with two children throws.
			Assert.Throws<Exception>(() => Node("NOT", 2, Cond("==", "0") + Cond("==", "1")));
		}

		private static ParameterData Read(string cases, string content)
		{
			// Wraps the content in a namespaced Parameter element and passes the case count
			// through; the last two arguments stay null.
			return new ParameterData(cases, "<commonSA:Parameter " + Ns + ">" + content + "</commonSA:Parameter>", null, null);
		}

		[Fact]
		public void AccessRowsTakeTheirCategoryOrTheLowestFreeOne()
		{
			// The basic row lands at index 0 although it is second in the XML; the other rows fill
			// the remaining indexes in document order. Only the row marked visible="false" has Hot
			// false.
			ParameterAccess[] access = Read(null, "<commonSA:Access visible=\"false\">Read</commonSA:Access> <commonSA:Access category=\"basic\">ReadWrite</commonSA:Access> <commonSA:Access>Hidden</commonSA:Access>").Access;
			Assert.Equal(IEDAccess.READWRITE, access[0].Access);
			Assert.True(access[0].Hot);
			Assert.Equal(IEDAccess.READ, access[1].Access);
			Assert.False(access[1].Hot);
			Assert.Equal(IEDAccess.INVISIBLE, access[2].Access);
		}

		[Fact]
		public void TypeCategoryChoicesAndDefaults()
		{
			ParameterData choice = Read(null, "<commonSA:Values type=\"SingleChoice\" dataCategory=\"recorded\"><commonSA:Enum textID=\"off\" value=\"0\"/><commonSA:Enum textID=\"on\" value=\"1\"/></commonSA:Values>");
			Assert.Equal(ParameterType.SINGLECHOICE, choice.Type);
			Assert.Equal(ParameterFunction.Recorded, ((IParameterTypeData_v11)choice).Category);
			// Without language texts the textIDs themselves become the choice descriptions.
			Assert.Equal(new[] { "off=0", "on=1" }, choice.ValueChoice.Select(c => c.Description + "=" + c.Value));
			Assert.Equal("", Read(null, "<commonSA:Values type=\"String\"/>").DefaultValue);
			// An empty String value defaults to "", and a DateTime value defaults to 1990-01-01
			// written in the given format.
			Assert.Equal("1990-01-01", Read(null, "<commonSA:Values type=\"DateTime\"><commonSA:Format format=\"yyyy-MM-dd\"/></commonSA:Values>").DefaultValue);
			// A value type that is not known makes reading the parameter's type throw Exception.
			Assert.Throws<Exception>(() => Read(null, "<commonSA:Values type=\"Float\"/>").Type);
			Assert.Equal(PresentationFormat.PRIMARY, Read(null, "<commonSA:Formats use=\"Primary\"/>").NativeReperesentation);
		}

		private string ReadType(string cases, string firstCase, string secondCase, DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso)
		{
			// Case one gives Numerical when Operation compared with 1 holds; case two gives String
			// when Operation compared with 0 holds; Operation is 1.
			string xml = "<commonSA:Parameter " + Ns + "><commonSA:Case>" + Cond(firstCase, "1") + "<commonSA:Values type=\"Numerical\"/> </commonSA:Case> "
				+ "<commonSA:Case>" + Cond(secondCase, "0") + "<commonSA:Values type=\"String\"/> </commonSA:Case></commonSA:Parameter>";
			return new ParameterReader(cases, xml, nso, server, true, null).Type();
		}

		[Fact]
		public void FirstMatchingCaseWinsAndNoMatchKeepsDefaults()
		{
			// == 1 holds, so Numerical wins; != 1 fails and != 0 holds, so String; when neither
			// holds, or when there is no object, the type stays null.
			Assert.Equal("Numerical", ReadType("2", "==", "!=", p.Function));
			Assert.Equal("String", ReadType("2", "!=", "!=", p.Function));
			Assert.Null(ReadType("2", "!=", "==", p.Function));
			Assert.Null(ReadType("2", "==", "!=", null));
			// With a case count that is not a number the result is String even though neither
			// condition holds, unlike the count "2" above.
			Assert.Equal("String", ReadType("two", "!=", "==", p.Function));
		}

		private static IParameterMenu Menu(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<commonSA:Config " + Ns + ">" + xml + "</commonSA:Config>");
			// Builds the menu from the whole document; the second argument stays null.
			return new MenuBuilder().GetMenu(doc, null);
		}

		[Fact]
		public void MenuUnderFunctionGroupAndLinkRules()
		{
			// A null document gives a null menu.
			Assert.Null(new MenuBuilder().GetMenu(null, null));
			IParameterMenu group = Menu("<commonSA:Object type=\"FUNCTION\"><commonSA:Name>F</commonSA:Name><commonSA:Menu id=\"F\">"
				+ "<commonSA:Label name=\"A\" id=\"a\" link=\"P1\"/><commonSA:Label name=\"B\" id=\"b\" menuType=\"menu_item_nolink\" link=\"P2\"/><commonSA:Label name=\"C\" id=\"c\"/>"
				+ "</commonSA:Menu></commonSA:Object><commonSA:Object type=\"FUNCTIONGROUP\"><commonSA:Name>F</commonSA:Name><commonSA:Node name=\"Group\" id=\"g\" descId=\"gd\"/></commonSA:Object>");
			// A FUNCTIONGROUP with the same name wraps the function menu: its node name becomes
			// the root Name and its descId the caption.
			Assert.Equal("Group", group.Name);
			Assert.Equal("gd", ((ParameterMenu)group).Caption);
			IParameterMenu function = group.Menus.Single();
			Assert.Equal("F", function.Name);
			Assert.Same(function, function.Menus[0].Parent);
			// A plain label keeps its link, a menu_item_nolink label drops its link, and a label
			// without a link gives null.
			Assert.Equal(new[] { "P1", null, null }, function.Menus.Select(m => m.LinkedParameter));
			// A group object with no node element gives a menu with no children.
			Assert.Empty(Menu("<commonSA:Object type=\"FUNCTIONGROUP\"><commonSA:Name>F</commonSA:Name></commonSA:Object>").Menus);
		}
	}
}
