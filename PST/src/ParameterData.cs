/*
 * Presents a parameter's XML fragment through the IParameterTypeData interfaces, with nearly every
 * property reading its value from a ParameterReader built from that fragment. The reader is
 * rebuilt when Parameter is assigned, this time with the owner navigator object, data server and
 * edited flag, and it is rebuilt again whenever a dependency it lists changes. The setter looks up
 * each dependency by name through the data server. If that throws, it searches the navigator tree
 * under the owning IED or unit, then subscribes to the dependency's value or type-data event.
 * Those handlers rebuild the reader and raise typeDataChanged so listeners re-read these
 * properties.
 */
using System;
using System.Resources;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.Data.EnumTypes;

namespace PST
{
	public class ParameterData : IParameterTypeData_v11, IParameterTypeData
	{
	
		/// <summary>
		/// Most properties read from this reader. It is replaced rather than updated, so readers
		/// see the latest parse after Parameter is set or a dependency fires.
		/// </summary>
		private ParameterReader parameterReader;
		private IParameter parameter;
		private ResourceManager resourceManager;
		/// <summary>
		/// Backing delegate for typeDataChanged. It stays null until someone subscribes, which is
		/// why both handlers check it before raising.
		/// </summary>
		private TypeDataEventHandler typeDataChangedEvent;
		/// <summary>
		/// Chooses whether dependencies are looked up and subscribed to as edited parameters or as
		/// plain ones.
		/// </summary>
		private bool isEditedParameter;

		#region Event declarations

		public event TypeDataEventHandler typeDataChanged
		{
			add { typeDataChangedEvent += value; }
			remove { typeDataChangedEvent -= value; }
		}
		#endregion

		/// <summary>
		/// DateTime fallback used by DefaultValue when the reader supplies none; it is formatted
		/// with the reader's Format.
		/// </summary>
		private DateTime defaultDate = new DateTime(1990, 1, 1);
		/// <summary>
		/// The raw XML is kept so the reader can be rebuilt later with fresh context.
		/// </summary>
		private string paramData = "";
		/// <summary>
		/// Passed to every reader rebuilt after Parameter is set; the second constructor's initial
		/// reader uses "0" instead.
		/// </summary>
		private string cases = "";
		private IParameterDataServer iParameterDataServer = null;

		#region constructor
		/// <summary>
		/// Constructor to build new parameter type.
		/// </summary>
		/// <param name="xmlFrag">The xmlstring for the parameter.</param>
		/// <param name="resourceManager">The ResourceManager linked with parameter pool.</param>
		public ParameterData(string caseCount, string xmlFrag, ResourceManager resourceManager)
		{
			paramData = xmlFrag;
			this.cases = caseCount;
			parameterReader = new ParameterReader(xmlFrag);
			this.resourceManager = resourceManager;
			
		}

		/// <summary>
		/// Builds the first reader against the given navigator object with case count "0", no data
		/// server and the edited flag off; the stored caseCount only takes effect once Parameter is
		/// assigned.
		/// </summary>
		public ParameterData(string caseCount, string xmlFrag, ResourceManager resourceManager, IPCMNavigatorStructureObject nso)
		{
			paramData = xmlFrag;
			this.cases = caseCount;
			this.resourceManager = resourceManager;
			parameterReader = new ParameterReader("0",this.paramData, nso, null, false, this.resourceManager);
		}

		#endregion	


		public IParameter Parameter
		{
			get
			{
				return parameter;
			}
			set
			{
				parameter = value;
				isEditedParameter = false;
				// The interface is found by its simple name, so any runtime type implementing an
				// interface called IEditedParameter counts as edited.
				if (parameter.GetType().GetInterface("IEditedParameter") != null)
					isEditedParameter = true;
				else
					isEditedParameter = false;
				iParameterDataServer = parameter.ParameterDataServer;

				// This rebuild needs the owner and data server, so it replaces the constructor's
				// reader; the dependency list below comes from this new reader.
				parameterReader = new ParameterReader(cases, paramData, parameter.Owner, iParameterDataServer, isEditedParameter, resourceManager);

				// Each dependency subscribes once; assigning Parameter again first removes the
				// handler it added before. A dependency that cannot be found is not subscribed to.
				if (parameterReader.DependentParameters().Count!= 0)
				{
				
					foreach (object key in parameterReader.DependentParameters().Keys)
					{
						string type = "";

						// The map's value gives the dependency kind: "VALUE" in any case
						// subscribes to value changes, and any other text subscribes to type-data
						// changes.
						type = parameterReader.DependentParameters()[key].ToString();
						if (isEditedParameter)
						{
							IEditedParameter iEditedParameter = null;
							try
							{
								// Looks up the dependency on the owner first. An exception falls
								// back to searching from the parent IED or unit, and a null from
								// either lookup skips this dependency.
								iEditedParameter = iParameterDataServer.GetEditedParameter(parameter.Owner, (string) key);
							}
							catch
							{
								iEditedParameter = GetDependencyEditedParameter(GetParentIEDNso(parameter.Owner), (string) key);
							}
							if (iEditedParameter == null)
								continue;
							
							
								if (String.Compare(type, "VALUE", true) == 0)
								{	
									iEditedParameter.editedParameterChanged -= new EditedParameterEventHandler(DependentParameterValueChanged);
									iEditedParameter.editedParameterChanged += new EditedParameterEventHandler(DependentParameterValueChanged);
								}
								else
								{
									iEditedParameter.TypeData.typeDataChanged -= new TypeDataEventHandler(DependentParameterTypeDataChanged);
									iEditedParameter.TypeData.typeDataChanged += new TypeDataEventHandler(DependentParameterTypeDataChanged);
								}
						}
						else
						{
							IParameter iParameter = null;
							try
							{
								// Same two-step lookup as the edited branch, using GetParameter
								// and GetDependencyParameter instead.
								iParameter = iParameterDataServer.GetParameter(parameter.Owner, (string) key);
							}
							catch
							{
								iParameter = GetDependencyParameter(GetParentIEDNso(parameter.Owner), (string) key);
							}
							if (iParameter == null)
								continue;
							
							
								if (String.Compare(type, "VALUE", true) == 0)
								{
									iParameter.parameterChanged -= new ParameterEventHandler(DependentParameterValueChanged);
									iParameter.parameterChanged += new ParameterEventHandler(DependentParameterValueChanged);
								}
								else
								{
										iParameter.TypeData.typeDataChanged -= new TypeDataEventHandler(DependentParameterTypeDataChanged);
										iParameter.TypeData.typeDataChanged += new TypeDataEventHandler(DependentParameterTypeDataChanged);
								}
							
							
						}
					}
				}
					
			}
				

		}

		/// <summary>
		/// Its signature fits both EditedParameterEventHandler and ParameterEventHandler, so one
		/// method serves both branches. It rebuilds the reader before notifying, and the event
		/// carries the dependency's native name, not this parameter's.
		/// </summary>
		private void DependentParameterValueChanged(string nativeName, IPCMNavigatorStructureObject nso, object oldValue, object newValue, string userName, string machineName)
		{
			

			parameterReader = new ParameterReader(cases, paramData, parameter.Owner, iParameterDataServer, isEditedParameter, resourceManager);
			if (typeDataChangedEvent != null)
				typeDataChangedEvent(this, nativeName);
		}

		/// <summary>
		/// Same rebuild-then-raise sequence, reporting the native name of the type data that
		/// changed.
		/// </summary>
		private void DependentParameterTypeDataChanged(IParameterTypeData typeData, string changeCausedBy)
		{
			parameterReader = new ParameterReader(cases, paramData, parameter.Owner, iParameterDataServer, isEditedParameter, resourceManager);
			if (typeDataChangedEvent != null)
				typeDataChangedEvent(this, typeData.NativeName);
		}

		#region IParameterTypeData Members

		public string NativeName
		{
			get
			{
				return parameterReader.AttributeName();
			}
		}

		public string IEC61850Name
		{
			get
			{
				return "";
			}
		}

		public string Caption
		{
			get
			{
				return parameterReader.Caption();
			}
		}

		public string Description
		{
			get
			{
				return parameterReader.Description();
			}
		}

		/// <summary>
		/// Legal values are
		///		String, MultiChoice, SingleChoice, Numeric, DateTime
		/// </summary>
		public object DefaultValue
		{
			get
			{
				// Example: a type of "DateTime" with no default yields 1990-01-01 formatted with
				// Format; "String" yields an empty string; any other type yields null.
				object val = parameterReader.DefaultValue();
				if (val != null)
					return val;
				else
				{
					switch (parameterReader.Type().ToUpperInvariant())
					{
						case "STRING":
							return "";
						case "DATETIME":
							return defaultDate.ToString(parameterReader.Format());
						default:
							return null;
					}
				}
			}
		}

		public ParameterType Type
		{
			get
			{
				ParameterType retval = ParameterType.STRING;
				// The reader's type text is matched case-insensitively, and "Numerical" maps to
				// NUMERIC. Unrecognised text throws even though retval starts as STRING.
				switch (parameterReader.Type().ToUpperInvariant())
				{
					case "NUMERICAL":
						retval = ParameterType.NUMERIC;
						break;
					case "STRING":
						retval = ParameterType.STRING;
						break;
					case "SINGLECHOICE":
						retval = ParameterType.SINGLECHOICE;
						break;
					case "MULTICHOICE":
						retval = ParameterType.MULTICHOICE;
						break;
					case "DATETIME":
						retval = ParameterType.DATETIME;
						break;
					default:
						throw new Exception("Unknown parameter type! [" + parameterReader.Type() + "]");
				}
				return retval;
			}
		}

		public string Unit
		{
			get
			{
				return parameterReader.Unit();
			}
		}



		/// <summary>
		/// Fills three slots indexed BASIC=0, ADVANCED=1, EXPERT=2 from three rows of the reader's
		/// Access table. Columns are read/write text at 0, category at 1 and hot flag at 2.
		/// </summary>
		public ParameterAccess[] Access
		{
			get
			{
				ParameterAccess[] access = new ParameterAccess[3];

				ParameterCategory category;
				IEDAccess rw;
				bool hot = false;
				// Collects the categories that no row names explicitly, so a row with a missing or
				// unknown category receives the first remaining one.
				System.Collections.ArrayList cats = new System.Collections.ArrayList();
				cats.Add(ParameterCategory.BASIC);
				cats.Add(ParameterCategory.ADVANCED);
				cats.Add(ParameterCategory.EXPERT);
				for (int i = 0; i < 3; i++)
				{
					if (parameterReader.Access()[i, 1] != null)
					{
						switch (parameterReader.Access()[i, 1].ToUpperInvariant())
						{
							case "BASIC":
								cats.Remove(ParameterCategory.BASIC);
								break;
							case "ADVANCED":
								cats.Remove(ParameterCategory.ADVANCED);
								break;
							case "EXPERT":
								cats.Remove(ParameterCategory.EXPERT);
								break;
						}
					}
				}

				// Sorting uses the enum's underlying order, so cats[0] is the lowest unclaimed
				// category.
				cats.Sort();

				for (int x = 0; x < 3; x++)
				{
					if (parameterReader.Access()[x, 0] != null)
					{
						switch (parameterReader.Access()[x, 0].ToUpperInvariant())
						{
							case "WRITE":
								rw = IEDAccess.WRITE;
								break;
							case "READ":
								rw = IEDAccess.READ;
								break;
							case "READWRITE":
								rw = IEDAccess.READWRITE;
								break;
							// Missing or unrecognised access text makes that row INVISIBLE.
							default:
								rw = IEDAccess.INVISIBLE;
								break;
						}
					}
					else
						rw = IEDAccess.INVISIBLE;

					if (parameterReader.Access()[x, 1] != null)
					{
						switch (parameterReader.Access()[x, 1].ToUpperInvariant())
						{
							case "BASIC":
								category = ParameterCategory.BASIC;
								break;
							case "ADVANCED":
								category = ParameterCategory.ADVANCED;
								break;
							case "EXPERT":
								category = ParameterCategory.EXPERT;
								break;
							default:
								// Example: if the rows name EXPERT, nothing and BASIC, the first
								// loop leaves only ADVANCED in cats, so the middle row gets
								// ADVANCED.
								category = (ParameterCategory)cats[0];
								cats.RemoveAt(0);
								cats.Sort();
								break;
						}
					}
					else
					{
						category = (ParameterCategory)cats[0];
						cats.RemoveAt(0);
						cats.Sort();
					}

					if (parameterReader.Access()[x, 2] != null)
					{
						switch (parameterReader.Access()[x, 2].ToUpperInvariant())
						{
							case "TRUE":
								hot = true;
								break;
							case "FALSE":
								hot = false;
								break;
							// Hot is true unless the text is exactly FALSE, compared
							// case-insensitively; missing text also gives true.
							default:
								hot = true;
								break;
						}
					}
					else
						hot = true;


					// The slot is picked by category, not by row position. Two rows with the same
					// category fill one slot, the later row wins, and another slot stays null.
					switch(category)
					{
						case ParameterCategory.BASIC:
							access[0] = new ParameterAccess(category,rw,hot);
							break;

						case ParameterCategory.ADVANCED:
							access[1] = new ParameterAccess(category,rw,hot);
							break;

						case ParameterCategory.EXPERT:
							access[2] = new ParameterAccess(category,rw,hot);
							break;								
					}
				}
				return access;
			}
		}

		public string Format
		{
			get
			{
				return parameterReader.Format();
			}
		}

		public double MinimumValue
		{
			get
			{
				return parameterReader.MinValue();
			}
		}

		public double MaximumValue
		{
			get
			{
				return parameterReader.MaxValue();
			}
		}


		public PresentationFormat NativeReperesentation
		{
			get
			{
				// Use text is compared case-insensitively against three names. Anything else,
				// including null, gives NOTDEFINED.
				if (String.Compare(parameterReader.Use(), "PRIMARY", StringComparison.OrdinalIgnoreCase) == 0)
					return PresentationFormat.PRIMARY;
				else
					if (String.Compare(parameterReader.Use(), "SECONDARY", true) == 0)
					return PresentationFormat.SECONDARY;
				else
					if (String.Compare(parameterReader.Use(), "PERCENT", true) == 0)
					return PresentationFormat.PERCENT;
				else
					return PresentationFormat.NOTDEFINED;
			}
		}

		public string OnlineHelpReference
		{
			get
			{
				return parameterReader.OnlineHelpRef();
			}
		}

		public double Step
		{
			get
			{
				return parameterReader.Step();
			}
		}

		public bool PassWordProtected
		{
			get
			{
				return false;
			}

		}

		public ListElement[] ValueChoice
		{
			get
			{
				// Descriptions and Values are paired by index, and each value must parse as a
				// 64-bit integer or Int64.Parse throws. Example: descriptions [Off, On] with
				// values [0, 1] give (Off, 0) and (On, 1).
				ListElement[] choices = new ListElement[parameterReader.Descriptions().Count];
				for (int i = 0; i < parameterReader.Descriptions().Count; i++)
				{
					string description = parameterReader.Descriptions()[i].ToString();
					Int64 val = Int64.Parse(parameterReader.Values()[i].ToString());
					choices[i] = new ListElement(description, val);
				}
				return choices;
			}
		}

		public string OwnerSettingGroup
		{
			get
			{
				return parameterReader.OwnerSettingGroup();
			}
		}

		public string SpaAddress
		{
			get
			{
				// Returns the same attribute name as NativeName.
				return this.NativeName;
			}
		}

		#region IParameterTypeData_v11 Members

		ParameterFunction IParameterTypeData_v11.Category
		{
			get
			{
				return parameterReader.Category();
			}
		}
		#endregion
		#endregion

		#region private methods
		//return parent IED NSO
		private IPCMNavigatorStructureObject GetParentIEDNso(IPCMNavigatorStructureObject selectedNso) 
		{ 
			// Walks up from the given object until it reaches a CTRIED or CTRUNIT node and returns
			// it; if the start node is one, it is returned as is. Reaching a null parent, a
			// PCTOBJECT node or any exception yields null.
			IPCMNavigatorStructureObject Parent = selectedNso;
			try 
			{ 
				while (Parent.Dso.DataStructureObjectType != DataStructureObjectType.CTRIED && Parent.Dso.DataStructureObjectType != DataStructureObjectType.CTRUNIT )
				{ 
					Parent = Parent.GetParent();
					if (Parent == null || Parent.Dso.DataStructureObjectType == DataStructureObjectType.PCTOBJECT) 
					{ 
						Parent = null;
						break;
					} 
				} 
			} 
			catch 
			{ 
				Parent = null; 
			} 
			return Parent; 
		}

		//get the dependency's IEditParameter object
		private IEditedParameter
			GetDependencyEditedParameter(IPCMNavigatorStructureObject funcNso, string paramName)
		{
			// Depth-first search. A CTRFUNCTION node is queried directly and its result returned,
			// even if null, while a throwing query gives null. Other nodes recurse into their
			// children and return the first non-null result.
			IEditedParameter p = null;
			if (funcNso == null)
				return null;
			if (funcNso.Dso.DataStructureObjectType == DataStructureObjectType.CTRFUNCTION)
			{
				try
				{
					p = iParameterDataServer.GetEditedParameter(funcNso, paramName);
					return p;
				}
				catch
				{}
			}
			else
			{
				IPCMNavigatorStructureObject [] nSOs = funcNso.GetAllNodesOnObject();
				foreach (IPCMNavigatorStructureObject nSO in nSOs)
				{
					p = GetDependencyEditedParameter(nSO, paramName);
					if (p != null)
						return p;		
				}
			}
			return null;
		}

		//get the dependency's IParameter object
		private IParameter GetDependencyParameter(IPCMNavigatorStructureObject funcNso, string paramName)
		{
			// Unlike the edited variant, this tests each child's type rather than the node itself,
			// so the starting node is never queried. A child function whose lookup returns without
			// throwing ends the search at that level, even with null.
			IParameter p = null;
			if (funcNso == null)
				return null;
			IPCMNavigatorStructureObject [] nSOs = funcNso.GetAllNodesOnObject();
			foreach (IPCMNavigatorStructureObject nSO in nSOs)
			{
				if (nSO.Dso.DataStructureObjectType == DataStructureObjectType.CTRFUNCTION)
				{
					try
					{
						p = iParameterDataServer.GetParameter(nSO, paramName);
						return p;
					}
					catch
					{}
				}
				else
				{
					p = GetDependencyParameter(nSO, paramName);
					if (p != null)
						return p;		
				}
				
			}
			return null;
		}
		#endregion


	


	}
}
