// Example host: the navigator tree the host program builds for an IED of type REU610, as the
// configuration tool would: project root / bay / IED / function / LN, with the properties the
// plug-in reads. The tests build the same tree.
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.ObjectTypes.FI;

namespace ExampleHost
{
	public class Project
	{
		public const string ParameterTable = "DRAVEVIOParameterDataPropertyTable";
		public PCMKernel Kernel;
		public REU610 Reu = new REU610();
		public PCMNavigatorStructureObject Root, Bay, Ied, Function, LN;

		/// <summary>Builds the tree in the given structure and initializes REU610 with the kernel.</summary>
		public Project(string productID, DataStructureType structure, string functionID, string functionRevision)
		{
			Kernel = new PCMKernel(productID);
			Kernel.PCMNavigator.Active = structure;
			Reu.Initialize(Kernel);

			Root = new PCMNavigatorStructureObject(Kernel, structure, "Project", new DataStructureObject(DataStructureObjectType.ProjectRoot), new PCMPlainObjectType("Project", DataStructureObjectType.ProjectRoot));
			Bay = Root.AddChild("Bay 1", new DataStructureObject(DataStructureObjectType.Bay), new PCMPlainObjectType("Bay", DataStructureObjectType.Bay));

			DataStructureObject ied = new DataStructureObject(DataStructureObjectType.Device);
			ied.AddProperty("IEDType", DataStructureObject.DefaultTable, REU610.REUType.REU610);
			ied.AddProperty("RevisionREU610", DataStructureObject.DefaultTable, REU610.REU610Revision.C);
			ied.AddProperty("SCLIedType", DataStructureObject.DefaultTable, "REU610");
			ied.AddProperty("ProtocolName", DataStructureObject.DefaultTable, "SPA");
			ied.AddProperty("PwdCloseSpaParamValue", DataStructureObject.DefaultTable, 0);
			Ied = Bay.AddChild("REU610 1", ied, Reu);

			DataStructureObject function = new DataStructureObject(DataStructureObjectType.Function);
			function.AddProperty("FunctionID", DataStructureObject.DefaultTable, functionID);
			function.AddProperty("FunctionRevision", DataStructureObject.DefaultTable, functionRevision);
			Function = Ied.AddChild(functionID, function, new PCMPlainObjectType("Function", DataStructureObjectType.Function));

			DataStructureObject ln = new DataStructureObject(DataStructureObjectType.LN);
			ln.AddProperty("FunctionID", ParameterTable, functionID);
			ln.AddProperty("FunctionRevision", ParameterTable, functionRevision);
			LN = Function.AddChild(functionID + "1", ln, new PCMPlainObjectType("LN", DataStructureObjectType.LN));
		}
	}
}
