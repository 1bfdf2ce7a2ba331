/*
 * Parses one parameter's XML fragment into its display, range and format settings and exposes them
 * through accessor methods. The full constructor sets a '.'-decimal number format. readAttributes
 * then walks the fragment with a forward-only reader and stores each recognised commonSA element's
 * content or attributes in fields, stopping at the Parameter end tag. When a case count is given,
 * most elements are stored only after a Condition, evaluated by ConditionResolver against the
 * navigator object, has come out true, so the first matching case supplies them. The one-argument
 * constructor fills only the attribute name. Format climbs the navigator tree through
 * GetParentIEDNso and GetProtocol to adjust one format string for some device types.
 */
using System;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using System.Collections;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace PST
{
	/// <summary>
	/// Reads the attributes of a parameter from its XML fragment.
	/// </summary>
	public class ParameterReader
	{

		/// <summary>
		/// Min, Max and Step limits, parsed with provider; they stay 0 when the element is missing
		/// or unparsable. Length also writes maxValue, so whichever of Max and Length is read later
		/// wins.
		/// </summary>
		private double minValue;
		private double maxValue;
		private double step;
		private string attributeName = null;
		private string description = null;
		private string caption = null;
		private string helpKey = null;
		/// <summary>
		/// Raw inner content of the Value element. In the conditional loop it is read whatever the
		/// conditions, so the last Value seen before reading stops is kept.
		/// </summary>
		private string defaultValue = null;
		// dimension - access, category, visible
		// attrVal = 0, category = 1, visible = 2
		private string[,] access = new string[3,3];
		private ArrayList category = new ArrayList();
		/// <summary>
		/// Set from the Values element's dataCategory attribute; any value other than the three
		/// handled strings leaves it unchanged, so Setting remains when none matches.
		/// </summary>
		private ParameterFunction datacategory = ParameterFunction.Setting;
		private ArrayList visible = new ArrayList();
		private string type = null;
		private string ownerGroup = null;
		private string unitConversion = null;
		/// <summary>
		/// values and descriptions grow together, one entry each per stored Enum element, so index
		/// i of descriptions is the text for index i of values.
		/// </summary>
		private ArrayList values = new ArrayList();
		private ArrayList descriptions = new ArrayList();
		private string unit = null;
		private string format = null;
		private string transducer = null;
		private string use = null;
		

		/// <summary>
		/// Exists only while the full constructor parses; it is set to null afterwards and never
		/// set by the one-argument constructor, which parses no numbers.
		/// </summary>
		private System.Globalization.NumberFormatInfo provider;
		private IParameterDataServer parameterDataServer = null;
		/// <summary>
		/// Passed unchanged to every ConditionResolver this reader creates.
		/// </summary>
		private bool accountEditedParameters = true;
		/// <summary>
		/// Replaced by the resolver's table at each evaluated Condition, so it holds the set from
		/// the last one; it stays an empty table if none was evaluated.
		/// </summary>
		private Hashtable dependentParameters = new Hashtable();
		/// <summary>
		/// Next free row of access, reset to 0 at the start of readAttributes.
		/// </summary>
		private int accessCount = 0;
		/// <summary>
		/// Navigator object given to the full constructor and the starting point for Format's
		/// climb; it is null after the one-argument constructor.
		/// </summary>
		IPCMNavigatorStructureObject funcNso = null;


		/// <summary>
		/// Only AttributeName is filled; every other accessor returns its field's initial value.
		/// </summary>
		public ParameterReader(string xmlFrag)
		{
			this.readNativeName(xmlFrag);
		}

		/// <summary>
		/// A null, zero or non-numeric cases string selects the unconditional parse. An exception
		/// raised while building a ConditionResolver propagates out of this constructor.
		/// </summary>
		public ParameterReader(string cases, string xmlFrag, IPCMNavigatorStructureObject nso, IParameterDataServer parameterDataServer, bool accountEditedParameters, System.Resources.ResourceManager resourceManager)
		{
			funcNso = nso;
			// Fixed separators make Min, Max and Step parse alike under any current culture, e.g.
			// "0.5" gives 0.5.
			this.provider = new System.Globalization.NumberFormatInfo();
			this.provider.NumberDecimalSeparator = ".";
			this.provider.NumberGroupSeparator = ",";
			this.parameterDataServer = parameterDataServer;
			this.accountEditedParameters = accountEditedParameters;
			this.readAttributes(cases, xmlFrag, resourceManager, nso);
			this.provider = null;
		}

		/// <summary>
		/// Every per-element failure is swallowed, so a bad element only leaves its field
		/// unchanged. Only failures while setting up a Condition escape.
		/// </summary>
		private void readAttributes(string caseCount, string xmlFrag, System.Resources.ResourceManager resourceManager, IPCMNavigatorStructureObject nso)
		{
			XmlParserContext pContext = new XmlParserContext(null, null, null, System.Xml.XmlSpace.None);
			// XmlNodeType.Element makes the string parse as element content, so the fragment needs
			// no XML declaration or single document root.
			System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(xmlFrag , System.Xml.XmlNodeType.Element, pContext);
			if (reader != null)
			{
				int noOfConditions = 0;
				accessCount = 0;
				// We are only interested in the parameter tag.
				// here 'cases' are required for is inside is case
				if (caseCount != null)
				{
					try
					{
						// Null, non-numeric and "0" all leave 0 and select the unconditional loop;
						// any other number, such as "2" or "-1", selects the conditional loop.
						noOfConditions = Int32.Parse(caseCount);
					}
					catch (Exception exp)
					{
					}
				}
				// Every recognised element is stored here; a later duplicate overwrites an earlier
				// one, except Access and Enum, which accumulate.
				if (noOfConditions == 0)
				{
                    while (reader.Read())
                    {
                        // Start tags and other nodes go to the switch, where non-element nodes
                        // match no case; end tags go to the else branch only.
                        if (!reader.NodeType.Equals(XmlNodeType.EndElement))
                        {
                            switch (getXMLNodeName(reader))
                            {
                                case "commonSA:Value":
                                    {
                                        try
                                        {
                                            defaultValue = getXMLValue(reader);
                                        }
                                        catch (Exception exp)
                                        {
                                        }
                                        break;
                                    }
                                case "commonSA:Access":
                                    {
                                        // Attributes are read before getXMLValue because it
                                        // moves the reader to the element's end tag, and its
                                        // attributes can no longer be read after that.
                                        if (getXMLAttribute(reader, "category") != null)
                                        {
                                            try
                                            {
                                                access[accessCount, 1] = getXMLAttribute(reader, "category");
                                            }
                                            catch (Exception exp)
                                            {
                                            }
                                        }
                                        if (getXMLAttribute(reader, "visible") != null)
                                        {
                                            try
                                            {
                                                access[accessCount, 2] = getXMLAttribute(reader, "visible");
                                            }
                                            catch (Exception exp)
                                            {
                                            }
                                        }
                                        try
                                        {
                                            access[accessCount, 0] = getXMLValue(reader);
                                        }
                                        catch (Exception exp)
                                        {
                                        }
                                        // Each Access element fills one row: column 0 holds its
                                        // content, column 1 category, column 2 visible. The array
                                        // has three rows, so from a fourth Access element on every
                                        // write throws, is swallowed and nothing is kept.
                                        accessCount++;
                                        break;
                                    }
                                case "commonSA:DescID":
                                    {
                                        try
                                        {
                                            // With a manager, the content is a resource key;
                                            // GetString returns null for a key it does not have,
                                            // so description becomes null then.
                                            if (resourceManager == null)
                                                this.description = getXMLValue(reader);
                                            else
                                                this.description = resourceManager.GetString(getXMLValue(reader));
                                        }
                                        catch (Exception exp)
                                        {
                                        }
                                        break;
                                    }
                                case "commonSA:CaptionID":
                                    {
                                        try
                                        {
                                            if (resourceManager == null)
                                                this.caption = getXMLValue(reader);
                                            else
                                                this.caption = resourceManager.GetString(getXMLValue(reader));
                                        }
                                        catch (Exception exp)
                                        {
                                        }
                                        break;
                                    }
                                case "commonSA:AttributeName":
                                    {
                                        try
                                        {
                                            this.attributeName = getXMLValue(reader);
                                        }
                                        catch (Exception exp)
                                        {
                                        }
                                        break;
                                    }
                                case "commonSA:Values":
                                    {
                                    	try 
                                    	{
											// Attributes are read without moving the reader, so
											// any child elements of Values are still visited by
											// the loop.
											this.type = getXMLAttribute(reader, "type");
										} 
										catch (Exception exp) 
										{
										}
										try 
										{
											string str = "";
											str = getXMLAttribute(reader, "dataCategory");
											if (str != null) 
											{
												// Matching is case-sensitive: "Setting" matches no
												// case and leaves datacategory unchanged.
												switch (str) 
												{
													case "setting":
													{
														datacategory = ParameterFunction.Setting;
														break;
													}
													case "IOData" :
													{
														datacategory = ParameterFunction.IOData;
														break;
													}
													case "recorded":
													{
														datacategory = ParameterFunction.Recorded;
														break;
													}
												}
											}
										} 
										catch (Exception exp) 
										{
										
										}
										try 
										{
											// groupNumber is kept as the raw attribute string,
											// null when absent.
											ownerGroup = getXMLAttribute(reader, "groupNumber");
										} 
										catch (Exception exp) 
										{}
										break;
									}
                                case "commonSA:Min":
                                    {
                                        try
                                        {
                                            minValue = System.Convert.ToDouble(getXMLValue(reader), provider);
                                        }
                                        catch (Exception exp)
                                        {
                                        }
                                        break;
                                    }
                                case "commonSA:Max":
                                    {
                                        try
                                        {
                                            maxValue = System.Convert.ToDouble(getXMLValue(reader), provider);
                                        }
                                        catch (Exception exp)
                                        {
                                        }
                                        break;
                                    }
                                case "commonSA:Step":
                                    {
                                        try
                                        {
                                            step = System.Convert.ToDouble(getXMLValue(reader), provider);
                                        }
                                        catch (Exception exp)
                                        {
                                        }
                                        break;
                                    }
                                case "commonSA:Formats":
                                    {
                                        try
                                        {
                                            // Raw use attribute, null when absent; a later Formats
                                            // element overwrites it.
                                            use = getXMLAttribute(reader, "use");
                                        }
                                        catch (Exception exp)
                                        {
                                        }
                                        break;
                                    }
							case "commonSA:Format":
								{
									try
									{
										// Without a manager the raw attribute is stored, null when
										// absent. With one, the attribute is treated as a key: its
										// resource text is used, or the key itself when no
										// resource exists, and a missing attribute leaves unit
										// unchanged.
										if (resourceManager == null)
											unit = getXMLAttribute(reader, "unit");
										else
										{
											// get the string and if the value is null return the name back.
											if (getXMLAttribute(reader, "unit") != null)
											{
												if (resourceManager.GetString(getXMLAttribute(reader, "unit")) != null)
													unit = resourceManager.GetString(getXMLAttribute(reader, "unit"));
												else
													unit = getXMLAttribute(reader, "unit");
											}
										}
									}
									catch (Exception exp)
									{
									}
									try
									{
										// format, transducer and unitConversion are raw attribute
										// strings, each null when absent; every later Format
										// element overwrites all of them.
										format = getXMLAttribute(reader, "format");
									}
									catch (Exception exp)
									{
									}
									try
									{
										transducer = getXMLAttribute(reader, "transducer");
									}
									catch (Exception exp)
									{
									}
									try
									{
										unitConversion = getXMLAttribute(reader, "unitConversion");
									}
									catch (Exception exp)
									{
									}
						  		
									break;
								}
							case "commonSA:Enum":
							  	{
							  		try 
							  		{
										// With a manager, a missing textID makes GetString throw
										// before either Add, so neither list gains an entry and
										// the pairing holds. A key without a resource adds null to
										// descriptions with its value.
										if (resourceManager == null)
											this.descriptions.Add(getXMLAttribute(reader,"textID"));
										else
											this.descriptions.Add(resourceManager.GetString(getXMLAttribute(reader,"textID")));
										this.values.Add(getXMLAttribute(reader,"value"));
							  		} 
							  		catch (Exception exp)
							  		{}
							  		break;
							  	}
							case "commonSA:Length":
							  	{
									try 
									{
										  // Length writes the same field as Max.
										  maxValue = System.Convert.ToDouble(getXMLValue(reader), provider);
									} 
									catch 
									{}
									break;
							  	}
								case "commonSA:OnlineHelpRef":
								{
									try 
							  		{ 
							  			// Raw inner content of OnlineHelpRef, a key rather than
							  			// resolved text.
							  			helpKey = getXMLValue(reader);
							  		} 
							  		catch(Exception exp) 
							  		{}
							  		break;
								}
							}
						}
						else if (reader.Prefix.Equals("commonSA") &&
							reader.LocalName.Equals("Parameter"))
						{
							// Reading ends at the first commonSA:Parameter end tag, so anything
							// after it in the fragment is ignored.
							break;
						}
					}

				}
				else 
				{
					// more then one means inside is case
					bool doReadConditions = false;
					// doReadConditions starts false, so gated elements are skipped until a
					// Condition holds. conditionsRead counts Condition elements still to be
					// skipped rather than evaluated.
					int conditionsRead = 0;

					while (reader.Read())
					{
						if (!reader.NodeType.Equals(XmlNodeType.EndElement))
						{
							switch (getXMLNodeName(reader))
							{
					  			// AttributeName and Value are stored whatever the conditions say.
					  			case "commonSA:AttributeName":
						  		{
							  		try 
							  		{
										this.attributeName = getXMLValue(reader);
							  		} 
							  		catch (Exception exp)
							  		{}
							  		break;
						  		}
								case "commonSA:Value":
								{
								  	try 
							  		{
							  			defaultValue = getXMLValue(reader);
							  		} 
							  		catch (Exception exp) {}
								  	break;
								}
							  	case "commonSA:Access":
							  	{
							  		// Access rows are kept only for the case whose condition
							  		// holds; accessCount is not advanced for skipped cases.
							  		if (doReadConditions)
							  		{
								  		if (getXMLAttribute(reader, "category") != null)
								  		{
							  				try 
							  				{
												access[accessCount, 1 ] = getXMLAttribute(reader, "category");
							  				} 
							  				catch(Exception exp) {}
								  		}
								  		if (getXMLAttribute(reader, "visible") != null)
								  		{
							  				try 
							  				{
												access[accessCount, 2 ] = getXMLAttribute(reader, "visible");
							  				} 
							  				catch(Exception exp) {}
								  		}
							  			try 
							  			{
											access[accessCount, 0] = getXMLValue(reader);
							  			} 
							  			catch(Exception exp) {}
							  			accessCount++;
							  		}
							  		break;
							  	}
							  	case "commonSA:Case":
							  	{
							  		try 
							  		{
										// A new Case resets the skip counter, so the first
										// Condition of each case is always evaluated.
										conditionsRead = 0;
							  		} 
							  		catch(Exception exp)
							  		{}
							  		break;
							  	}
							  	case "commonSA:Condition":
							  	{
							  		// Without nso no Condition is evaluated, doReadConditions
							  		// stays false, and only AttributeName and Value are stored.
							  		// While conditionsRead is 1 or more, each Condition just
							  		// decrements it; e.g. if the resolver reports 2, the next two
							  		// Conditions are skipped and the third is evaluated.
							  		if (nso != null && conditionsRead < 1)
							  		{
							  			// An evaluated Condition after a case has matched means
							  			// the matched case's body is over. Closing the reader
							  			// makes the next Read return false, which ends the loop
							  			// with the first true case's values. This break leaves
							  			// only the switch.
							  			if (doReadConditions)
							  			{
							  				// We have to stop reading
								  			reader.Close();
								  			break;
							  			}
										ConditionResolver checkIsTrue = null;
										try
										{
											// String != compares by value; a missing type
											// attribute is null, which is not "node", so the
											// attribute-based resolver is used.
											if (getXMLAttribute(reader, "type") != "node")
											{
												checkIsTrue = new ConditionResolver(nso, getXMLAttribute(reader,"parameter"), getXMLAttribute(reader,"operator"), getXMLAttribute(reader,"value"), getXMLAttribute(reader,"ref_parameter"), getXMLAttribute(reader,"ref_attr"), this.parameterDataServer, this.accountEditedParameters);

											}
											else
											{
											  	// For a "node" condition, getXMLValue hands the
											  	// condition's content to the resolver and moves the
											  	// reader past that content. A non-numeric childCount
											  	// throws here.
											  	checkIsTrue = new ConditionResolver(nso, Int32.Parse(getXMLAttribute(reader,"childCount")), getXMLAttribute(reader,"index"), getXMLAttribute(reader,"operator"), getXMLValue(reader), this.parameterDataServer, this.accountEditedParameters);
											}
										}
										catch (Exception exp)
										{
											// The reader is closed before the exception leaves the
											// method, ending the parse and propagating to the
											// constructor's caller.
											reader.Close();
											throw exp;
										}

										// true opens the gate for the elements that follow; false
										// closes it until a later evaluated Condition returns
										// true.
										doReadConditions = checkIsTrue.IsConditionTrue();
										dependentParameters = checkIsTrue.DependentParameters();
										// track how many conditions we read for selection of access category
										conditionsRead = checkIsTrue.ConditionsRead();
							  		}
							  		else
							  			// we read a condition... thats why minus one
							  			conditionsRead--;
							  		break;
							  	}
							  	case "commonSA:DescID":
							  	{
									if (doReadConditions)
									{
										try 
								  		{
											if (resourceManager == null)
								  				this.description = getXMLValue(reader);
											else
												this.description = resourceManager.GetString(getXMLValue(reader));
								  		} 
								  		catch (Exception exp) {}
								  	}
								  	break;
							  	}
							  	case "commonSA:CaptionID":
							  	{
								  	if (doReadConditions)
								  	{
								  		try 
							  			{
											if (resourceManager == null)
												this.caption = getXMLValue(reader);
											else
												this.caption = resourceManager.GetString(getXMLValue(reader));
							  			} 
							  			catch (Exception exp){}
							  		}
							  		break;
								}
							  	case "commonSA:Values":
							  	{
									if (doReadConditions)
									{
								  		try 
							  			{
											this.type = getXMLAttribute(reader, "type");
							  			} 
							  			catch(Exception exp)
							  			{}
										try 
										{
											string str = "";
											str = getXMLAttribute(reader, "dataCategory");
											// There is no null check here, but switching on a null
											// string matches no case, so a missing dataCategory
											// leaves datacategory unchanged, as in the other loop.
											switch (str) 
											{
												case "setting":
												{
													datacategory = ParameterFunction.Setting;
													break;
												}
												case "IOData" :
												{
													datacategory = ParameterFunction.IOData;
													break;
												}
												case "recorded":
												{
													datacategory = ParameterFunction.Recorded;
													break;
												}
											}
										} 
										catch(Exception exp)
										{
										}
										try {
											ownerGroup = getXMLAttribute(reader, "groupNumber");
										} catch(Exception exp)
										{}
									}
									break;
							  	}
							  	case "commonSA:Min":
							  	{
								  	if (doReadConditions)
								  	{
							  			try 
							  			{
											minValue = System.Convert.ToDouble(getXMLValue(reader), provider);
							  			} 
							  			catch(Exception exp){}
							  		}
							  		break;
								}
							  	case "commonSA:Max":
							  	{
								  	if (doReadConditions)
								  	{
								  		try 
							  			{
											maxValue = System.Convert.ToDouble(getXMLValue(reader), provider);
							  			} 
							  			catch(Exception exp){}
							  		}
							  		break;
								}
							  	case "commonSA:Step":
							  	{
								  	if (doReadConditions)
								  	{
								  		try 
							  			{
											step = System.Convert.ToDouble(getXMLValue(reader), provider);
							  			} 
							  			catch(Exception exp) {}
							  		}
							  		break;
							  	}
							  	case "commonSA:Formats":
							  	{
								  	if (doReadConditions)
								  	{
								  		try 
							  			{
											use = getXMLAttribute(reader, "use");
							  			} 
							  			catch(Exception exp) {}
							  		}
							  		break;
							  	}
							  	case "commonSA:Format":
							  	{
								  	if (doReadConditions)
								  	{
							  			try 
							  			{
											if (resourceManager == null)
												unit = getXMLAttribute(reader, "unit");
											else
											{
												// get the string and if the value is null return the name back.
												if (getXMLAttribute(reader, "unit") != null)
												{
													if (resourceManager.GetString(getXMLAttribute(reader, "unit")) != null)
														unit = resourceManager.GetString(getXMLAttribute(reader, "unit"));
													else
														unit = getXMLAttribute(reader, "unit");
												}
											}
							  			} 
							  			catch(Exception exp)
							  			{}
										try 
										{
											format = getXMLAttribute(reader, "format");
										} 
										catch(Exception exp)
										{}
										try { 
											transducer = getXMLAttribute(reader, "transducer");
										}
										catch(Exception exp)
										{}
										try
										{ 
											unitConversion = getXMLAttribute(reader, "unitConversion");
										}
										catch(Exception exp)
										{}
							  		}
							  		break;
							  	}
							  	case "commonSA:Enum":
							  	{
								  	if (doReadConditions)
								  	{
							  			try
							  			{
											if (resourceManager == null)
												this.descriptions.Add(getXMLAttribute(reader,"textID"));
											else
												this.descriptions.Add(resourceManager.GetString(getXMLAttribute(reader,"textID")));
											this.values.Add(getXMLAttribute(reader,"value"));
							  			} 
							  			catch (Exception exp) {}
							  		}
							  		break;
							  	}
							  	case "commonSA:Length":
							  	{
								  	if (doReadConditions)
								  	{
									  	try 
								  		{
											maxValue = System.Convert.ToDouble(getXMLValue(reader), provider);
								  		} 
								  		catch {}
								  	}
								  	break;
							  	}
								case "commonSA:OnlineHelpRef":
							  	{
								  	if (doReadConditions)
								  	{
								  		try 
							  			{ 
											helpKey = getXMLValue(reader);
							  			} 
							  			catch(Exception exp) 
							  			{}
							  		}
							  		break;
							  	}
							}
						}
						else if (reader.Prefix.Equals("commonSA") && reader.LocalName.Equals("Parameter"))
						{
							// Same stop point as the unconditional loop: the first Parameter end
							// tag.
							break;
						}
					}
				}
				// May run after the Condition branch has already closed the reader.
				reader.Close();
			}
		}

		/// <summary>
		/// Tries the AttributeName element's content first and falls back to the name attribute of
		/// the Parameter element.
		/// </summary>
		private void readNativeName(string xmlFrag)
		{
			XmlParserContext pContext = new XmlParserContext(null, null, null, System.Xml.XmlSpace.None);
			System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(xmlFrag , System.Xml.XmlNodeType.Element, pContext);
			while (reader.Read())
			{
				if (reader.Prefix.Equals("commonSA") &&
					reader.LocalName.Equals("AttributeName"))	
				{
					// we will always be interested in name attribute tag only.
					try 
					{
						attributeName = getXMLValue(reader);
					} 
					catch (Exception exp) 
					{
						// A failed read keeps scanning for a later AttributeName element.
						continue;	
					}
					break;
		
				}
			}
			reader.Close();
			// A second reader is needed because the first is forward-only and has reached the end
			// or been closed.
			if (attributeName == null)
			{
    			reader = new System.Xml.XmlTextReader(xmlFrag , System.Xml.XmlNodeType.Element, pContext);
			    while (reader.Read())
			    {
				    // This also matches the Parameter end tag, but the start tag is met first; if
				    // it has no name attribute, the loop stops with attributeName still null.
				    if (reader.Prefix.Equals("commonSA") &&
					    reader.LocalName.Equals("Parameter"))	
				    {
					    // we will always be interested in name attribute tag only.
					    try 
					    {
						    attributeName = getXMLAttribute(reader, "name");
					    } 
					    catch (Exception exp) 
					    {
						    continue;	
					    }
					    break;
		
				    }
			    }
			    reader.Close();
			}
		}

		/* Public accessor methods */
		public string DefaultValue()
		{
			return this.defaultValue;
		}

		public double MinValue()
		{
			return this.minValue;
		}

		public string AttributeName()
		{
			return this.attributeName;
		}

		public double MaxValue()
		{
			return this.maxValue;
		}

		public double Step()
		{
			return this.step;
		}

		public string Type()
		{
			return type;
		}

		public string[,] Access()
		{
			// Returns the array itself, so a caller's writes change this reader's data. Rows at or
			// beyond accessCount hold nulls.
			return access;
		}

		public ParameterFunction Category()
		{
			return datacategory;
		}

		public ArrayList Visible()
		{
			return visible;
		}

		public ArrayList Descriptions()
		{
			return descriptions;
		}

		public ArrayList Values()
		{
			return this.values;
		}

		public string Unit()
		{
			return this.unit;
		}

		/// <summary>
		/// After the one-argument constructor funcNso is null, GetParentIEDNso fails inside its try
		/// and returns null, and the raw format is returned.
		/// </summary>
		public string Format()
		{
			IPCMNavigatorStructureObject iedNso = GetParentIEDNso(funcNso);
			if (iedNso != null && iedNso.PCMObjectType.Name.StartsWith("REX"))
			{
				// Exact match only, e.g. "HH.mm;ss.fff" becomes "HH.mm.ss.fff" for a REX-typed
				// ancestor, and any other string passes through.
				if (this.format == "HH.mm;ss.fff")
					return "HH.mm.ss.fff";
			}
			return format;
		}

		public string Transducer()
		{
			return transducer;
		}

		public string Use()
		{
			return use;
		}

		public string Description()
		{
			return this.description;
		}

		public string Caption()
		{
			return this.caption;
		}

		public string OnlineHelpRef()
		{
			return this.helpKey;
		}

		public Hashtable DependentParameters()
		{
			// Returns the table from the last evaluated Condition, not a copy.
			return dependentParameters;
		}

		public string OwnerSettingGroup()
		{
			return this.ownerGroup;
		}

		public string UnitConversion()
		{
			return this.unitConversion;
		}

		/// <summary>
		/// Finds the ProtocolName on the nearest ancestor-or-self in the EditFunction structure,
		/// returning "" when the object cannot be mapped or no ancestor has the property.
		/// </summary>
		private string GetProtocol(IPCMNavigatorStructureObject nso)
		{
			// A local variable that hides the funcNso field; the field is not changed here.
			IPCMNavigatorStructureObject funcNso = null;
			string protocol = "";
			if (!nso.Kernel.Navigator.ActiveStructure.Equals(DataStructureType.EditFunction))
			{
				IPCMNavigatorStructure [] navStructures = nso.Kernel.Navigator.GetStructures();
				IPCMNavigatorStructure funcNav = null;
				// Picks the first navigator structure of type EditFunction; if there is none,
				// funcNav stays null and the later GetObject call throws into the catch below.
				foreach (IPCMNavigatorStructure nav in navStructures)
				{
					if (nav.StructureType.Equals(DataStructureType.EditFunction))
					{
						funcNav = nav;
						break;
					}
				}
				try
				{
					// The cast requires the Dso to be a DataStructureObject whose collection is an
					// ArrayList; a failed cast also ends in the catch and returns "".
					if (((ArrayList)((DataStructureObject)nso.Dso).DataStructureTypeCollection).Contains(DataStructureType.EditFunction))
					{
						funcNso = funcNav.GetObject(nso.Dso);
					}
					else
						return "";
				}
				catch(Exception exp)
				{
					return "";
				}
			}
			else
				funcNso = nso;
			// Climbs from the mapped object itself, stopping at a null parent or the root node,
			// which yield "", or at the first object with the property.
			while(true) 
			{
				if (funcNso == null) 
				{
					break;
				}

				if (funcNso.Dso.DataStructureObjectType.Equals(DataStructureObjectType.RootNode)) 
				{
					break;
				}
				if (funcNso.Dso.HasProperty("ProtocolName")) 
				{
					protocol = (string)funcNso.Dso.GetPropertyValue("ProtocolName");
					break;
				}
				funcNso = funcNso.GetParent();
			}
			return protocol;
		}

		/// <summary>
		/// Returns the nearest ancestor-or-self that is the device-level object for the selected
		/// object's structure, or null when none is found, the structure type is unsupported, or
		/// anything throws.
		/// </summary>
		private IPCMNavigatorStructureObject GetParentIEDNso(IPCMNavigatorStructureObject selectedNso)
		{
			IPCMNavigatorStructureObject iedNso = selectedNso;

			try
			{
				if (selectedNso.StructureType == DataStructureType.Graphical)
				{
					// The selected object itself is checked first, so an Ied or ApplicationObject
					// selection is returned unchanged.
					while(!(iedNso.Dso.DataStructureObjectType == DataStructureObjectType.Ied ||
						iedNso.Dso.DataStructureObjectType == DataStructureObjectType.ApplicationObject)) 
					{
						iedNso = iedNso.GetParent();
						if (iedNso == null || iedNso.Dso.DataStructureObjectType == DataStructureObjectType.RootNode)
						{
							iedNso = null;
							break;
						}
					} 
				}
				else if (selectedNso.StructureType == DataStructureType.EditFunction)
				{
					string protocol = GetProtocol(selectedNso);

					// An empty protocol does not start with "IEC61850", so objects without a
					// ProtocolName climb to an Ied.
					if (!protocol.StartsWith("IEC61850"))
					{
						while (iedNso.Dso.DataStructureObjectType != DataStructureObjectType.Ied)
						{
							iedNso = iedNso.GetParent();
							if (iedNso == null || iedNso.Dso.DataStructureObjectType == DataStructureObjectType.RootNode)
							{
								iedNso = null;
								break;
							}
						}
					}
					else
					{
						while (iedNso.Dso.DataStructureObjectType != DataStructureObjectType.ApplicationObject)
						{
							iedNso = iedNso.GetParent();
							if (iedNso == null || iedNso.Dso.DataStructureObjectType == DataStructureObjectType.RootNode)
							{
								iedNso = null;
								break;
							}
						}
					}
				}
				else
					iedNso = null;
			}
			catch (Exception ex)
			{
				// Any failure, including a null selectedNso, gives null, so callers only need a
				// null check.
				iedNso = null;
			}
			return iedNso;
		}

        /// <summary>
        /// Builds the qualified name that the case labels match, e.g. &lt;commonSA:Min&gt; gives
        /// "commonSA:Min"; an unprefixed node gives ":" followed by its local name.
        /// </summary>
        private string getXMLNodeName(XmlReader xReader)
        {
            return xReader.Prefix != null ? xReader.Prefix + ":" + xReader.LocalName : xReader.LocalName;
        }

        /// <summary>
        /// Returns the element's inner markup rather than plain text: an empty element gives "" and
        /// child elements come back as markup text.
        /// </summary>
        internal static string getXMLValue(XmlReader xReader)
        {
            // The content is read through a subtree reader, which leaves xReader on the element's
            // end tag, so the next Read returns the node after it.
            XmlReader inner = xReader.ReadSubtree();
            inner.Read();
            string value = inner.ReadInnerXml();
            inner.Close();
            return value;
        }

        private string getXMLAttribute(XmlReader xReader, string attributeName)
        {
            // Returns null when the attribute is absent and does not move the reader, so it can be
            // called repeatedly before getXMLValue.
            return xReader.HasAttributes ? xReader.GetAttribute(attributeName) : null;
        }
    }
}
