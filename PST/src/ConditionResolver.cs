using System;
using System.Collections;
using System.Xml;
using System.Globalization;

using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace PST
{
	/// <summary>
	/// Evaluates the whole condition once, in the constructor; the result is then read through
	/// IsConditionTrue, ConditionsRead and DependentParameters.
	/// </summary>
	public class ConditionResolver
	{
		/// <summary>
		// This Class is used to handle both complex & simple conditions.
		// Complex (or Nodal Conditions)are identified when the attribute "Condition" is a node.
		// e.g.   <Condition type="node" operator="NOT" childCount="1">
		//			[
		//			<Condition condition="IVMRncsRew" operator="==" value="0" />
		//			]
		//		  </Condition>
		// Simple Conditions are identified when Condition type is "leaf". 
		// e.g. <Condition type="leaf" parameter="IVMTmsISwPtDep" operator="==" value="3" /> 
		// The Condition constructor assumes a two step procedure where it takes all the nodes and creates a hash of hashes.
		// This uses a global counter say X and assigns a unique node id to each node. X is incremented every time a node
		// is processed. A hash is also created which has the key value pair as UniqueNodeID & Stack. The stack contains
		// the child count. A Complex Condition hash is also created which has the keys as UniqueNodeID & another hashtable
		// The content of the hashtable is Condition operator & arraylist.
		// A 'for' loop is execute to read through the condition hash in a reverse fashion and update the complex condition
		// hash with the actual condition evaluated. At that point the evaluation of a condition changes from Stack to C#
		// functional calls.
		/// </summary>
		private Stack childStack = new Stack();

		private int counter;
		private bool condition;
		private Hashtable complexConditionTable = new Hashtable();
		private int condsDone;
		IParameterDataServer parameterDataServer = null;
		private bool accountEditedParameters = true;
		NumberFormatInfo provider = new NumberFormatInfo();

		Hashtable dependentParameters = new Hashtable();


		/// <summary>
		/// This Constructor is applicable to Simple Conditions only.
		/// </summary>
		/// <param name="nso">The Nso of the parameter to which this condition is attached.</param>
		/// <param name="param">Name of the parameter on which this condition operates</param>
		/// <param name="oper">The operator to be used.</param>
		/// <param name="val">The value to be checked with.</param>
		/// <param name="refParam">The parameter with which value is to be compared.</param>
		/// <param name="refAttr">The attribute of the ref_param to compare with value.</param>
		public ConditionResolver(IPCMNavigatorStructureObject nso, string param, string oper,
		                         string val, string refParam, string refAttr, IParameterDataServer parameterDataServer, bool accountEditedParameters)
		{
			provider.NumberDecimalSeparator = ".";
			provider.NumberGroupSeparator = ",";
			this.parameterDataServer = parameterDataServer;
			this.accountEditedParameters = accountEditedParameters;
			SimpleConstructorLogic(nso, param, oper, val, refParam, refAttr);
		}

		/// <summary>
		/// This Constructor is applicable to Nested/Complex conditions only.
		/// </summary>
		/// <param name="nso">The Nso of the parameter to which this condition is attached.</param>
		/// <param name="childCount">The no of child nodes in the condition.</param>
		/// <param name="index">The index of the node set in the XML file.</param>
		/// <param name="oper">The operator to be used.</param>
		/// <param name="xmlFrag">The XML out of which this condition is created</param>
		public ConditionResolver(IPCMNavigatorStructureObject nso, int childCount, string index,
		                         string oper, string xmlFrag, IParameterDataServer parameterDataServer, bool accountEditedParameters)
		{
			provider.NumberDecimalSeparator = ".";
			provider.NumberGroupSeparator = ",";
			this.parameterDataServer = parameterDataServer;
			this.accountEditedParameters = accountEditedParameters;
			ComplexConstructorLogic(nso, childCount, index, oper, xmlFrag);
		}

		/// <summary>
		/// This method is the starting point to process a simple condition.
		/// It calls appropriate methods to complete the processing.
		/// </summary>
		/// <param name="nso">The Nso of the parameter to which this condition is attached.</param>
		/// <param name="param">Name of the parameter on which this condition operates</param>
		/// <param name="oper">The operator to be used.</param>
		/// <param name="val">The value to be checked with.</param>
		/// <param name="refParam">The parameter with which value is to be compared.</param>
		/// <param name="refAttr">The attribute of the ref_param to compare with value.</param>
		private void SimpleConstructorLogic(IPCMNavigatorStructureObject nso, string param, string oper, 
		                                    string val, string refParam, string refAttr)
		{
			condition = SimpleConditionResolver(nso, param, oper, val, refParam, refAttr);
		}

		/// <summary>
		/// This method is the starting point to process a Complex (or Nodal) condition.
		/// Its basic aim is to create the complex condition hash table.
		/// </summary>
		/// <param name="nso">The Nso of the parameter to which this condition is attached.</param>
		/// <param name="childCount">The no of child nodes in the condition.</param>
		/// <param name="index">The index of the node set in the XML file.</param>
		/// <param name="oper">The operator to be used.</param>
		/// <param name="xmlFrag">The XML out of which this condition is created</param>
		private void ComplexConstructorLogic(IPCMNavigatorStructureObject nso, int childCount, 
		                                     string index, string oper, string xmlFrag)
		{
			// Create a hash table for the node and add it to complex condition hash table.
			
			Hashtable hash = new Hashtable();

			hash.Add("Condition", oper);

			ArrayList childNode = new ArrayList();

			// Id 0 is the root. Its children get ids 1..childCount, pushed so that the highest id
			// is popped first.
			this.counter = 0;
			childStack.Push(0);

			// For each child node create an entry in the node hash and push to the stack.

			for(int i = 0; i < childCount; i++)
			{
				childNode.Add(i + 1);
				this.counter = this.counter + 1;
				childStack.Push(this.counter);                         // Push the counter value into Child Stack.
			}

			hash.Add("ChildNodes", childNode);
			// The root entry is added before parsing, because BuildComplexConditionTable only adds
			// entries for ids that were reserved on the stack.
			complexConditionTable.Add(0, hash);

			// Build the complex condition hash
			BuildComplexConditionTable(nso, xmlFrag);

			// Evaluate condition hash
			condition = ComplexConditionResolver();
		}

		/// <summary>
		/// This method resolves all the linear/simple conditions.
		/// </summary>
		/// <param name="nso">The Nso of the parameter to which this condition is attached.</param>
		/// <param name="param">Name of the parameter on which this condition operates</param>
		/// <param name="oper">The operator to be used.</param>
		/// <param name="val">The value to be checked with.</param>
		/// <param name="refParam">The parameter with which value is to be compared.</param>
		/// <param name="refAttr">The attribute of the ref_param to compare with value.</param>
		/// <returns>The result of this simple condition</returns>
		private bool SimpleConditionResolver(IPCMNavigatorStructureObject nso, string param, string oper,
		                                     string val, string refParam, string refAttr)
		{
			try
			{
				string parameter1Name = param;
				// Recorded before any lookup, so the dependency is kept even when the value cannot
				// be read and the condition evaluates to false.
				AddParameterToDependencyTable(parameter1Name, "Value");
				string condOpr = oper;
				double parameterValue1 = 0;

				// Get the Edited Parameter1 for this condition
				if (accountEditedParameters)
				{
					// Get the value of Edited Parameter1
					IEditedParameter parameter1 = null;
					try
					{
						parameter1 = parameterDataServer.GetEditedParameter(nso, parameter1Name);
					}
					catch
					{
						// Fallback when the parameter is not on this nso: search the functions
						// under the enclosing IED. If no IED is found or nothing matches, the null
						// result throws on the next line, and the outer catch turns that into
						// false.
						parameter1 = GetDependencyEditedParameter(GetParentIEDNso(nso),parameter1Name);
					}

					// Parsed with an invariant-style "." decimal format so results do not depend
					// on the machine culture. For example, "1.5" gives 1.5, and "1,000" gives 1000
					// through the group separator.
					parameterValue1 = Convert.ToDouble(parameter1.GetValue().ToString(), provider);
				}
				else
				{
					// Get the value of Non-Edited Parameter1
					IParameter parameter1 = null;
					try
					{
						parameter1 = parameterDataServer.GetParameter(nso, parameter1Name);
					}
					catch
					{
						parameter1 = GetDependencyParameter(GetParentIEDNso(nso),parameter1Name);
					}

					parameterValue1 = Convert.ToDouble(parameter1.GetValue().ToString(), provider);
				}

				// Check to see if the stored value is a numeric or another parameter
				double parameterValue2 = 0;
				try
				{
					// A numeric val wins over refParam. Any value that fails to parse, including
					// null or empty, falls through to the reference parameter.
					parameterValue2 = Double.Parse(val, provider);
				}
				catch    // Error occurs in the above conversion. Value to be tested is a parameter.
				{
					string parameter2Name = refParam;
					// Records the attribute that is compared ("min", "max" or another value). Only
					// the first attribute recorded for a name is kept.
					AddParameterToDependencyTable(parameter2Name, refAttr);
					switch (refAttr)
					{
							// Get the min value of Parameter2
						case "min":
							if (accountEditedParameters)
							{
								// Get Edited Parameter2
								IEditedParameter parameter2 = parameterDataServer.GetEditedParameter(nso, parameter2Name);
								parameterValue2 = Convert.ToDouble(parameter2.TypeData.MinimumValue.ToString(), provider);
							}
							else
							{
								// Get Non-Edited Parameter2
								IParameter parameter2 = parameterDataServer.GetParameter(nso, parameter2Name);
								parameterValue2 = Convert.ToDouble(parameter2.TypeData.MinimumValue.ToString(), provider);
							}
							break;

							// Get the max value of Parameter2
						case "max":
							if (accountEditedParameters)
							{
								IEditedParameter parameter2 = parameterDataServer.GetEditedParameter(nso, parameter2Name);
								parameterValue2 = Convert.ToDouble(parameter2.TypeData.MaximumValue.ToString(), provider);
							}
							else
							{
								// Get Non-Edited Parameter2
								IParameter parameter2 = parameterDataServer.GetParameter(nso, parameter2Name);
								parameterValue2 = Convert.ToDouble(parameter2.TypeData.MaximumValue.ToString(), provider);
							}
							break;

							// Get the value of Parameter2
						default:
							if (accountEditedParameters)
							{
								IEditedParameter parameter2 = parameterDataServer.GetEditedParameter(nso, parameter2Name);
								parameterValue2 = Convert.ToDouble(parameter2.GetValue().ToString(), provider);
							}
							else
							{
								// Get Non-Edited Parameter2
								IParameter parameter2 = parameterDataServer.GetParameter(nso, parameter2Name);
								parameterValue2 = Convert.ToDouble(parameter2.GetValue().ToString(), provider);
							}
							break;
					}
				}

				// Increase condition evaluated counter
				condsDone++;

				// Execute the current condition on the parameters
				return ConditionExecutor(parameterValue1, condOpr, parameterValue2);
			}

			catch // No C# exception. This is a case of condition failure.
			{
				return false;
			}
		}

		private void AddParameterToDependencyTable(string parameterName, string property)
		{
			try
			{
				// Keeps the first property recorded per name; later uses of the same parameter
				// with another attribute are not added.
				if(!dependentParameters.ContainsKey(parameterName))
					dependentParameters.Add(parameterName,property);
			}
			catch{}
		}


		/// <summary>
		/// This method is used to evaluate condition hash (for complex condition).
		/// </summary>
		private bool ComplexConditionResolver()
		{
			// Walks ids from highest to lowest so every child is reduced to a bool before its
			// parent is reached. This relies on ids being contiguous from 0, since the table count
			// is used as the top id.
			for (int i = this.complexConditionTable.Count - 1; i > -1; i--)
			{
				Hashtable node = (Hashtable)complexConditionTable[i];
				// Leaf entries already hold a bool; only operator nodes still hold their operator
				// string.
				if (node["Condition"].GetType() != typeof(bool))
				{
					bool cond = false;
					if (node["Condition"].ToString().Equals("OR"))
					{
						cond = false;
						foreach (object nodeCounter in (ArrayList)node["ChildNodes"])
						{
							if ((bool)((Hashtable)complexConditionTable[(int)nodeCounter])["Condition"])
								cond = true;
						}
					}
					else if (node["Condition"].ToString().Equals("AND"))
					{
						cond = true;
						foreach (object nodeCounter in (ArrayList)node["ChildNodes"])
						{
							if (!(bool)((Hashtable)complexConditionTable[(int)nodeCounter])["Condition"])
								cond = false;
						}
					}
					else if (node["Condition"].ToString().Equals("NOT"))
					{
						cond = false;
						// Checked before the loop, so a NOT with two or more children throws. With
						// zero children the result stays false.
						if (((ArrayList)node["ChildNodes"]).Count > 1)
							throw new Exception("NOT operator can't have more than 1 child.");
						foreach (object nodeCounter in (ArrayList)node["ChildNodes"])
						{
							if (!(bool)((Hashtable)complexConditionTable[(int)nodeCounter])["Condition"])
								cond = true;
							if ((bool)((Hashtable)complexConditionTable[(int)nodeCounter])["Condition"])
								cond = false;
						}
					}
					// Replaces the operator string with the result, so parents read a bool here.
					// An unknown operator also ends up as false.
					node["Condition"] = cond;
				}
			}
			return (bool)((Hashtable)complexConditionTable[0])["Condition"];
		}

		// Hashtable { Id, {ParentID, Node Type }} 
		/// <summary>
		/// This method is used to build the complex condition table from the conditions.
		/// </summary>
		/// <param name="nso">The structure object for which condition is to be processed.</param>
		/// <param name="xmlFrag">String xml condition fragment</param>
		private void BuildComplexConditionTable(IPCMNavigatorStructureObject nso, string xmlFrag)
		{
			XmlParserContext context = new XmlParserContext(null, null, null, XmlSpace.None);
			// Parses the fragment as element content, so several sibling Condition elements
			// without a single root are accepted.
			XmlTextReader condTree = new XmlTextReader(xmlFrag, XmlNodeType.Element, context);
			// A null resolver stops external entities and DTDs from being fetched while parsing.
			condTree.XmlResolver = null;

			// Depth-first walk of the fragment; ids are handed out in document order, so every
			// child id is larger than its parent's id.
			while (condTree.Read())
			{
				// Only elements with the commonSA prefix named Condition are used. Since the
				// context declares no namespaces, the prefix is matched as raw text.
				if (condTree.Prefix.Equals("commonSA") && condTree.LocalName.Equals("Condition") && condTree.NodeType != XmlNodeType.EndElement)
				{
					Hashtable node;
					if (condTree.GetAttribute("type") == "node")
					{
						node = new Hashtable();
						int stackval = -1;
						node.Add("Condition", condTree.GetAttribute("operator"));
						try
						{
							// The id reserved for this node by its parent is on top of the stack.
							// If the stack is empty, -1 becomes the key.
							stackval = Convert.ToInt32(this.childStack.Pop());
						}
						catch{}
						ArrayList childNode = new ArrayList();

						// childCount is read and parsed on every pass; a missing or non-numeric
						// value throws out of the constructor.
						for (int i = 0; i < int.Parse(condTree.GetAttribute("childCount")); i++)
						{
							this.counter = this.counter + 1;
							childNode.Add(this.counter);
							this.childStack.Push(this.counter);
						}

						node.Add("ChildNodes", childNode);
						this.complexConditionTable.Add(stackval, node);

						// Recurses into the inner XML. ParameterReader.getXMLValue leaves the reader
						// on this element's end tag, so its children are not visited twice by the
						// outer loop and the next sibling is not skipped.
						BuildComplexConditionTable(nso,ParameterReader.getXMLValue(condTree));

						// Increase condition evaluated counter
						condsDone++;
					}
					else
					{
						node = new Hashtable();

						node.Add("Condition", SimpleConditionResolver(nso, condTree.GetAttribute("parameter"), condTree.GetAttribute("operator"),
						                                              condTree.GetAttribute("value"), condTree.GetAttribute("ref_parameter"),
						                                              condTree.GetAttribute("ref_attr")));
						node.Add("ChildNodes", new ArrayList());
						// A leaf takes the next reserved id from the stack. Ids are pushed in
						// ascending order, so siblings are popped in reverse, and the last child
						// in the XML gets the lowest id. This only matters for where a result is
						// stored, not for the AND or OR outcome.
						this.complexConditionTable.Add(this.childStack.Pop(), node);
					}
                }
            }
			condTree.Close();
		}

		/// <summary>
		/// This method is used to execute simple conditions.
		/// </summary>
		private static bool ConditionExecutor(double parameterValue1, string operatorString, double parameterValue2)
		{
			switch (operatorString)
			{
					// Perform a '==' test
				case "==":
					// Exact double equality: values that differ only in the last bits of a parsed
					// decimal compare unequal.
					return ((parameterValue1 == parameterValue2) ? true : false);

					// Perform a '!=' test
				case "!=":
					return ((parameterValue1 != parameterValue2) ? true : false);

					// Perform a '<' test
				case "<":
					return ((parameterValue1 < parameterValue2) ? true : false);

					// Perform a '>' test
				case ">":
					return ((parameterValue1 > parameterValue2) ? true : false);

					// Perform a '<=' test
				case "<=":
					return ((parameterValue1 <= parameterValue2) ? true : false);

					// Perform a '>=' test
				case ">=":
					return ((parameterValue1 >= parameterValue2) ? true : false);

					// Perform a 'BWAND' test
				case "BWAND":
					try
					{
						// Convert.ToByte rounds and throws above 255 or below 0; that case returns
						// false. For example, 5 BWAND 4 gives 5 & 4 = 4, which is true, while 5
						// BWAND 2 gives 0, which is false.
						byte parameter1 = Convert.ToByte(parameterValue1);
						byte parameter2 = Convert.ToByte(parameterValue2);
						long anding = parameter1 & parameter2;
						if (anding > 0) return true;
						else return false;
					}
					catch
					{
						return false;
					}
					// An unknown operator never throws; it simply yields false.
					default:
						return false;
			}
		}

		/// <summary>
		/// This method is used to get the number of conditions checked. Useful in preventing
		/// circular conditions.
		/// </summary>
		/// <returns>The number of conditions that were checked.</returns>
		public int ConditionsRead()
		{
			return this.condsDone;
		}

		/// <summary>
		/// This method is used to get the result of the condition processed.
		/// </summary>
		/// <returns>The condition result.</returns>
		public bool IsConditionTrue()
		{
			return this.condition;
		}

		/// <summary>
		/// Return a Hashtable of all Parameters that a Conditional relies on.
		/// Key property is ParameterName, Value property is the type of value.
		/// </summary>
		public Hashtable DependentParameters()
		{
			return dependentParameters;
		}

		/// <summary>
		/// Get the Parent IED NSO
		/// </summary>
		private IPCMNavigatorStructureObject GetParentIEDNso(IPCMNavigatorStructureObject selectedNso)
		{
			// Acquire access to the nso
			IPCMNavigatorStructureObject iedNso = selectedNso;
			// Walk up until an IED node or the root is reached
			try
			{
				// Walks up until an IED revision or product-version node is found. It returns null
				// at the root, at a missing parent, or on any exception.
				while ((iedNso.Dso.DataStructureObjectType != DataStructureObjectType.IedRevision) 
				       && (iedNso.Dso.DataStructureObjectType != DataStructureObjectType.IedProductVersion))
				{
					iedNso = iedNso.GetParent();
					if (iedNso == null || iedNso.Dso.DataStructureObjectType == DataStructureObjectType.Root)
					{
						iedNso = null;
						break;
					}
				}
			}
			catch
			{
				iedNso = null;
			}

			return iedNso;

		}

		/// <summary>
		/// This method gets the Edited dependent Parameters of a conditional parameter.
		/// </summary>
		private IEditedParameter GetDependencyEditedParameter(IPCMNavigatorStructureObject funcNso, string paramName)
		{
			IEditedParameter parameter1 = null;
			
			// Get the value of Edited Parameter1
			if (funcNso.Dso.DataStructureObjectType == DataStructureObjectType.Function)
			{
				try
				{
					parameter1 = parameterDataServer.GetEditedParameter(funcNso, paramName);
					return parameter1;
				}
				catch
				{
					// do nothing 
				}
			}
			else
			{
				// A non-Function nso with no children ends with null; a null nso throws into the
				// caller's catch.
				foreach(IPCMNavigatorStructureObject subNso in funcNso.GetAllNodesOnObject())
				{
					parameter1 = GetDependencyEditedParameter(subNso,paramName);
					if (parameter1 != null)
						return parameter1;
				}
			}
			return null;
		}

		/// <summary>
		/// This method gets the non-Edited dependent Parameters of a conditional parameter.
		/// </summary>
		private IParameter GetDependencyParameter(IPCMNavigatorStructureObject funcNso, string paramName)
		{
			IParameter parameter1 = null;

			// With no data server the search stops at once with null.
			if (parameterDataServer == null)
				return null;

			// The children of the given nso are searched, not the nso itself, so a Function passed
			// in directly is never queried.
			foreach(IPCMNavigatorStructureObject subNso in funcNso.GetAllNodesOnObject())
			{
				// Get the value of Non-Edited Parameter1
				if (subNso.Dso.DataStructureObjectType == DataStructureObjectType.Function)
				{
					try
					{
						parameter1 = parameterDataServer.GetParameter(subNso, paramName);
						return parameter1;
					}
					catch
					{
						// do nothing 
					}
				}
				else
				{
					parameter1 = GetDependencyParameter(subNso,paramName);
					if (parameter1 != null)
						return parameter1;
				}
			}
			return null;
		}
	}
}
