// Example host: starts REU610 the way the configuration tool does and prints what each job gives.
using System;
using System.ComponentModel;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;

namespace ExampleHost
{
	public static class Program
	{
		public const string FunctionID = "PHLPTOC";
		public const string FunctionRevision = "1";

		public static int Main(string[] args)
		{
			Project p = new Project("PCM600", DataStructureType.PST, FunctionID, FunctionRevision);
			Identity(p);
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
	}
}
