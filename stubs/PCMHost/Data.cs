// Stand-in for the host program's project data model (DRAVEVIO.PCM.Data): the data structure
// objects behind the navigator, their properties in named tables, and the enums naming object and
// structure types. Plain in-memory state; names from several host versions stand side by side.
using System;
using System.Collections;

namespace DRAVEVIO.PCM.Data.EnumTypes
{
	/// <summary>Object kinds; names used by different host versions for the same kind share a value.</summary>
	public enum DataStructureObjectType
	{
		Root = 0, RootNode = 0, PCTOBJECT = 0,
		ProjectRoot = 1,
		Bay = 2,
		Device = 3, Ied = 3, CTRIED = 3,
		ElectronicUnit = 4, CTRUNIT = 4,
		Function = 5, CTRFUNCTION = 5,
		LN = 6,
		CommunicationEquipment = 7,
		Subnetwork = 8,
		ApplicationObject = 9,
		IedRevision = 10,
		IedProductVersion = 11,
	}

	/// <summary>Object kinds as the object-type plug-ins number them.</summary>
	public enum ObjectTypeENUM
	{
		FUNCTION = DataStructureObjectType.Function,
		LN = DataStructureObjectType.LN,
	}

	public enum DataStructureType
	{
		NoDefinedType, PST, DataObjects, DataTypeTemplates, EditFunction, Graphical,
	}

	public enum HookPhase
	{
		BeforePersisted, AfterPersisted,
	}
}

namespace DRAVEVIO.PCM.Data
{
	using DRAVEVIO.PCM.Data.EnumTypes;

	public interface IDataStructureObject
	{
		DataStructureObjectType DataStructureObjectType { get; }
		bool HasProperty(string name);
		bool HasProperty(string name, string table);
		object GetPropertyValue(string name);
		object GetPropertyValue(string name, string table);
		void SetPropertyValue(string name, object value);
		void SetPropertyValue(string name, string table, object value);
		PropertySpec GetPropertySpec(string name);
	}

	/// <summary>Describes one property: its name, default value and the attributes a grid shows.</summary>
	public class PropertySpec
	{
		public string Name;
		public object DefaultValue;
		public Attribute[] Attributes = new Attribute[0];

		public PropertySpec(string name, object defaultValue)
		{
			Name = name;
			DefaultValue = defaultValue;
		}
	}

	/// <summary>One object of the project, with its properties kept per table.</summary>
	public class DataStructureObject : IDataStructureObject
	{
		public const string DefaultTable = "";
		private Hashtable tables = new Hashtable();
		private Hashtable specs = new Hashtable();
		private DataStructureObjectType type;
		// The structures (views) this object takes part in.
		public ArrayList DataStructureTypeCollection = new ArrayList();

		public DataStructureObject(DataStructureObjectType type)
		{
			this.type = type;
		}

		public DataStructureObjectType DataStructureObjectType
		{
			get { return type; }
		}

		private Hashtable Table(string table)
		{
			if (!tables.Contains(table))
				tables[table] = new Hashtable();
			return (Hashtable)tables[table];
		}

		/// <summary>Declares a property with its default value, which is also its first value.</summary>
		public void AddProperty(string name, string table, object defaultValue)
		{
			specs[name] = new PropertySpec(name, defaultValue);
			Table(table)[name] = defaultValue;
		}

		public bool HasProperty(string name) { return HasProperty(name, DefaultTable); }
		public bool HasProperty(string name, string table) { return Table(table).Contains(name); }
		public object GetPropertyValue(string name) { return GetPropertyValue(name, DefaultTable); }

		public object GetPropertyValue(string name, string table)
		{
			if (!HasProperty(name, table))
				throw new ArgumentException("No property " + name + " in table '" + table + "'");
			return Table(table)[name];
		}

		public void SetPropertyValue(string name, object value) { SetPropertyValue(name, DefaultTable, value); }

		public void SetPropertyValue(string name, string table, object value)
		{
			if (!HasProperty(name, table))
				throw new ArgumentException("No property " + name + " in table '" + table + "'");
			Table(table)[name] = value;
		}

		public PropertySpec GetPropertySpec(string name)
		{
			return (PropertySpec)specs[name];
		}
	}
}
