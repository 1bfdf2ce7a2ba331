// Stand-in for the host program's kernel and navigator (DRAVEVIO.PCM.PCMInterfaces): the kernel
// that hands out the host's tools by name, the navigator with its structures, and the tree of
// navigator objects over data structure objects. Plain in-memory state that the example host and
// the tests build; the host program itself is not rebuilt.
using System;
using System.Collections;
using System.Globalization;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;

namespace DRAVEVIO.PCM.PCMInterfaces
{
	public class PCMKernel : IPCMKernel
	{
		private string productID;
		private PCMNavigator navigator = new PCMNavigator();
		// The host's tools by name ("UMS", "SCLImport", "SCLHandler", ...).
		public Hashtable Tools = new Hashtable();
		public bool DebugMode = false;

		public PCMKernel(string productID)
		{
			this.productID = productID;
			Tools["UMS"] = new PCMUserManagement(new CultureInfo("en-US"));
		}

		public string ProductID { get { return productID; } }
		public bool DebugModeEnabled { get { return DebugMode; } }
		public IPCMNavigator Navigator { get { return navigator; } }
		public PCMNavigator PCMNavigator { get { return navigator; } }
		public object GetToolDescriptorInstance(string toolName) { return Tools[toolName]; }
	}

	/// <summary>The host's user management tool: the user's culture and communication standard.</summary>
	public class PCMUserManagement : IPCMUserManagement
	{
		public CultureInfo Culture;
		public bool IEC = true;
		public PCMUserManagement(CultureInfo culture) { Culture = culture; }
		public CultureInfo GetCurrentCulture() { return Culture; }
		public bool UseIEC() { return IEC; }
	}

	public class PCMNavigator : IPCMNavigator
	{
		private Hashtable structures = new Hashtable();
		public DataStructureType Active = DataStructureType.NoDefinedType;

		public IPCMNavigatorStructure ActiveStructure { get { return GetStructure(Active); } }

		public IPCMNavigatorStructure[] GetStructures()
		{
			ArrayList list = new ArrayList(structures.Values);
			return (IPCMNavigatorStructure[])list.ToArray(typeof(IPCMNavigatorStructure));
		}

		public IPCMNavigatorStructure GetStructure(DataStructureType type)
		{
			if (!structures.Contains(type))
				structures[type] = new PCMNavigatorStructure(type);
			return (IPCMNavigatorStructure)structures[type];
		}
	}

	/// <summary>One view of the project; its objects are found by dso or by guid.</summary>
	public class PCMNavigatorStructure : IPCMNavigatorStructure
	{
		private DataStructureType type;
		private ArrayList objects = new ArrayList();

		public PCMNavigatorStructure(DataStructureType type) { this.type = type; }

		public DataStructureType StructureType { get { return type; } }

		public void Add(PCMNavigatorStructureObject nso) { objects.Add(nso); }

		public IPCMNavigatorStructureObject GetObject(IDataStructureObject dso)
		{
			foreach (PCMNavigatorStructureObject nso in objects)
				if (nso.Dso == dso)
					return nso;
			return null;
		}

		public IPCMNavigatorStructureObject GetObject(Guid guid)
		{
			foreach (PCMNavigatorStructureObject nso in objects)
				if (nso.GuidValue == guid)
					return nso;
			return null;
		}
	}

	/// <summary>A node of a structure: a data structure object, its object type and its place in the tree.</summary>
	public class PCMNavigatorStructureObject : IPCMNavigatorStructureObject
	{
		private IPCMKernel kernel;
		private PCMNavigatorStructure structure;
		private IDataStructureObject dso;
		private IPCMObjectType objectType;
		private PCMNavigatorStructureObject parent;
		private ArrayList children = new ArrayList();
		private Guid guid = Guid.NewGuid();
		public string Name;

		public PCMNavigatorStructureObject(IPCMKernel kernel, DataStructureType structureType, string name, IDataStructureObject dso, IPCMObjectType objectType)
		{
			this.kernel = kernel;
			this.structure = (PCMNavigatorStructure)kernel.Navigator.GetStructure(structureType);
			this.dso = dso;
			this.objectType = objectType;
			Name = name;
			structure.Add(this);
			// The data object takes part in each structure that shows it.
			DataStructureObject data = dso as DataStructureObject;
			if (data != null && !data.DataStructureTypeCollection.Contains(structureType))
				data.DataStructureTypeCollection.Add(structureType);
		}

		/// <summary>Creates a child of this node in the same structure.</summary>
		public PCMNavigatorStructureObject AddChild(string name, IDataStructureObject childDso, IPCMObjectType childType)
		{
			PCMNavigatorStructureObject child = new PCMNavigatorStructureObject(kernel, structure.StructureType, name, childDso, childType);
			child.parent = this;
			children.Add(child);
			return child;
		}

		public void RemoveChild(PCMNavigatorStructureObject child)
		{
			children.Remove(child);
			child.parent = null;
		}

		public IPCMKernel Kernel { get { return kernel; } }
		public IDataStructureObject Dso { get { return dso; } }
		public IPCMObjectType PCMObjectType { get { return objectType; } }
		public DataStructureType StructureType { get { return structure.StructureType; } }
		public Guid GuidValue { get { return guid; } }
		public string Caption { get { return Name; } }
		public IPCMNavigatorStructureObject GetParent() { return parent; }

		public IPCMNavigatorStructureObject[] GetAllNodesOnObject()
		{
			return (IPCMNavigatorStructureObject[])children.ToArray(typeof(IPCMNavigatorStructureObject));
		}
	}

	/// <summary>The host's plain object types (project, bay, function, LN): a name and a type, no verbs.</summary>
	public class PCMPlainObjectType : IPCMObjectType
	{
		private string name;
		private DataStructureObjectType type;

		public PCMPlainObjectType(string name, DataStructureObjectType type)
		{
			this.name = name;
			this.type = type;
		}

		public void Initialize(IPCMKernel kernel) { }
		public string Name { get { return name; } }
		public string Caption { get { return name; } }
		public string Description { get { return name; } }
		public string Group { get { return ""; } }
		public System.Drawing.Image Icon { get { return null; } }
		public DataStructureObjectType Type { get { return type; } }
		public string[] DataServers { get { return null; } }
		public string[] ObjectTools { get { return null; } }
		public System.ComponentModel.PropertyDescriptorCollection GetProperties(IPCMNavigatorStructureObject nso) { return null; }
		public PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso) { return new PCMVerbCollection(); }
		public DataStructureObjectType[] GetAcceptedParentsByType(DataStructureType dst) { return new DataStructureObjectType[0]; }
		public string[] GetAcceptedParentsByName(DataStructureType dst) { return new string[0]; }
	}
}
