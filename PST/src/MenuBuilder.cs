using System;
using System.Resources;
using System.Xml;
using System.Text;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace PST
{	
	/// <summary>
	/// This class returns a root menu defined in the file "ParameterDataServerConfig.xml". The 
	/// menu object is defined by the ParameterMenu class. The daughter menus are populated as 
	/// sub menus defined in the ParameterMenu class (same as the root menu).
	/// </summary>
	/// 
	public class MenuBuilder
	{
		public MenuBuilder()
			{}

		/// <summary>
        /// This function returns the root menu object containing the entire menu structure from its child menus
		/// </summary>
		/// <param name="xmlDocument">The XML document containing the menu tree structure. In SA, this is the
		/// Parameterdataserverconfig.xml file.</param>
		/// <param name="resourceManager">Resources for translated menus if any</param>
		/// <returns>Returns a Menu Object containing the root of the tree structure</returns>
		/// <exception>If no XML document is given, a null object is returned.</exception>
		public IParameterMenu GetMenu(XmlDocument xmlDocument, ResourceManager resourceManager)
		{
			XmlNode		xnFunction		= null;			//XMLNode object to hold function node
			string		menuName		= "unknown";	//to hold menu name		
			string		functionName	= "";			//Name of the FUNCTION node in Parameterdataserverconfig.xml, made uppercase for comparisions
			string		parentName		= "";			//Name of the FUNCTIONGROUP node in Parameterdataserverconfig.xml, which is the parent of FUNCTION node
			string		menuDesc		= "";			//To hold menu description/caption, in case of translation available it uses this property as caption
			string		menuDescID		= "";			//To hold menu descID, in case of translation this contains the corresponding Resource id string.
			bool		functionFound	= false;		//TRUE if root node of type FUNCTION is found
			bool		functionGroupFound = false;		//TRUE if root node of type FUNCTIONGROUP is found
			bool		parentMenu		= false;		//TRUE if FUNCTIONGROUP type node is an immediate root node

			if (xmlDocument == null) 
				return null;
			
			//Go through all Object elements to find FUNCTION and FUNCTIONGROUP element
			foreach (XmlNode xnFunc in xmlDocument.GetElementsByTagName("commonSA:Object"))
			{
				// The scan stops early only when both a function and its group have been found;
				// otherwise every Object element is visited.
				if (functionFound && functionGroupFound)
					break;

				// Only the first FUNCTION object is read; later ones are skipped once
				// functionFound is set, and the Name child must come before Menu because the label
				// match compares against functionName.
				if (!functionFound && String.Compare(xnFunc.Attributes["type"].Value, "FUNCTION", true) == 0)
				{
					//scale down the search to the FUNCTION type node inside "commonSA:Object"
					foreach (XmlNode xnChildNode in xnFunc.ChildNodes)
					{
						if (xnChildNode.NodeType == XmlNodeType.Comment)
							continue;

						// Find termed Name and defined Name, in case of translation, available then use it as 
						// the caption.
						if (xnChildNode.Name.Equals("commonSA:Name"))
						{
							try			
							{
								functionName	= xnChildNode.InnerText.ToUpper();	
							}
							catch{}
						}
						else if (xnChildNode.Name.Equals("commonSA:Node"))
						{
							try
							{
								if (xnChildNode.Attributes["descId"] != null)
								{
									if (resourceManager != null && resourceManager.GetString(xnChildNode.Attributes["descId"].Value) != null)
										menuDescID	= resourceManager.GetString(xnChildNode.Attributes["descId"].Value);
									else
										menuDescID	= xnChildNode.Attributes["descId"].Value;
								}
							}
							catch{}
							try
							{
								// When descId is missing or empty, the node's id is used instead,
								// translated if the resources hold that key.
								if (menuDescID == null || menuDescID == "")
								{
									if (resourceManager != null && resourceManager.GetString(xnChildNode.Attributes["id"].Value) != null)
										menuDescID	= resourceManager.GetString(xnChildNode.Attributes["id"].Value);
									else
										menuDescID	= xnChildNode.Attributes["id"].Value;
								}
							}
							catch{}
						}
						else if (xnChildNode.Name.Equals("commonSA:Menu"))
						{
							//go through each commonSA:Label childNodes of FunctionNode children e.g PA10, PB150, PB152 and so on.
							foreach (XmlNode xmlcmnLabel in xnChildNode.ChildNodes)
							{
								if (xmlcmnLabel.NodeType == XmlNodeType.Comment)
									continue;

								// The label whose "name" matches the function name, ignoring case,
								// becomes the root of the menu tree, and its translated "id"
								// becomes the root name.
								if (String.Compare(xmlcmnLabel.Attributes["name"].Value, functionName, true) == 0)
								{
									//Found the Function node
									xnFunction	= xmlcmnLabel;
									if (resourceManager != null && resourceManager.GetString(xmlcmnLabel.Attributes["id"].Value)!= null)
										menuName	= (resourceManager.GetString(xmlcmnLabel.Attributes["id"].Value));
									else
										menuName	= xmlcmnLabel.Attributes["id"].Value;
								    // functionFound is set only when the Menu node's id equals the
								    // function name, so a mismatch keeps the outer scan looking at
								    // later FUNCTION objects.
								    if (String.Compare(functionName, xnChildNode.Attributes["id"].Value, true) == 0)
									    functionFound	= true;

									break;
								}
								else
								{
									//Function node is not immediate child node but found in Menu node of commonSA:Node
									if (xmlcmnLabel.HasChildNodes)
									{
										// A non-matching label is inspected one level down,
										// through its first non-comment child, for a node named
										// after the function.
										XmlNode descNode = GetFirstNonCommentChildNode(xmlcmnLabel);
										if (descNode != null && descNode.Attributes != null && descNode.Attributes["name"] != null)
										{
											if (String.Compare(descNode.Attributes["name"].Value, functionName, true) == 0)
											{
												xnFunction	= descNode;
												if (resourceManager != null && resourceManager.GetString(descNode.Attributes["id"].Value) != null)
													menuName	= ( resourceManager.GetString(descNode.Attributes["id"].Value));
												else
													menuName	= descNode.Attributes["id"].Value;
												if (String.Compare(functionName, xnChildNode.Attributes["id"].Value, true) == 0)
													functionFound	= true;

												break;
											}
										}
                                        // With two levels of nesting the tree is built from the
                                        // Menu node's first child instead of from the matching
                                        // label.
                                        if (descNode != null && descNode.HasChildNodes)
                                        {
                                            descNode = GetFirstNonCommentChildNode(descNode);
											if (descNode != null && descNode.HasChildNodes)
											{
												xnFunction	= GetFirstNonCommentChildNode(xnChildNode);
												if (resourceManager != null && resourceManager.GetString(xnFunction.Attributes["id"].Value) != null)
													menuName	= (resourceManager.GetString(xnFunction.Attributes["id"].Value));
												else
													menuName	= xnFunction.Attributes["id"].Value;
												if (String.Compare(functionName, xnChildNode.Attributes["id"].Value, true) == 0)
													functionFound	= true;
												break;
											}
											
											else
											{
												xnFunction	= GetFirstNonCommentChildNode(xnChildNode);
												if (resourceManager != null && resourceManager.GetString(xnFunction.Attributes["id"].Value) != null)
													menuName	= (resourceManager.GetString(xnFunction.Attributes["id"].Value));
												else
													menuName	= xnFunction.Attributes["id"].Value;
												if (String.Compare(functionName, xnChildNode.Attributes["id"].Value, true) == 0)
													functionFound	= true;
												break;
											}				   
                                        }
										else
										{
											// A label without grandchildren makes the whole Menu
											// node the tree root; parentMenu then asks for a
											// FUNCTIONGROUP menu above it.
											xnFunction	= xnChildNode;
												
											if (resourceManager != null && resourceManager.GetString(xnFunction.Attributes["id"].Value) != null)
												menuName	= (resourceManager.GetString(xnFunction.Attributes["id"].Value));
											else
												menuName	= xnFunction.Attributes["id"].Value;

											if (String.Compare(functionName, xnChildNode.Attributes["id"].Value, true) == 0)
											{
												parentMenu	= true;
												functionFound = true;
											}
											break;
										}
									}
									else
									{
										// A label with no children also roots the tree at the Menu
										// node, taking the name from the Object's first child when
										// a translation exists, else from the id, else from the
										// name.
										xnFunction	= xnChildNode;
										if (resourceManager != null && GetFirstNonCommentChildNode(xnFunc).Attributes["id"] != null &&
											(resourceManager.GetString(GetFirstNonCommentChildNode(xnFunc).Attributes["id"].Value))	!= null)
											menuName = (resourceManager.GetString(GetFirstNonCommentChildNode(xnFunc).Attributes["id"].Value));
											
										else if (xnFunction.Attributes["id"] != null)
										{
											menuName = xnFunction.Attributes["id"].Value;
										}
										else
										{
												menuName = xnFunction.Attributes["name"].Value;
										}
										if (String.Compare(functionName, xnChildNode.Attributes["id"].Value, true) == 0)
										{
											parentMenu = true;
											functionFound = true;
										}
										break;
									}
								}
							}//End foreach
						}
					}
				}
					
				// Find any FunctionGroup element with NODE that has name of the found FUNCTION element
				if (!functionGroupFound && String.Compare(xnFunc.Attributes["type"].Value,
					"FUNCTIONGROUP", true) == 0)
				{
					//scale down the search to the FUNCTIONGROUP type node inside "commonSA:Object"
					foreach (XmlNode xnChildNode in xnFunc.ChildNodes)
					{
						if (xnChildNode.NodeType == XmlNodeType.Comment)
							continue;

						if (xnChildNode.Name.Equals("commonSA:Name"))
						{
							try
							{
								// A FUNCTIONGROUP is matched by its Name text against the
								// upper-cased function name, ignoring case, so it must come after
								// the FUNCTION in the document to match.
								if (String.Compare(xnChildNode.InnerText, functionName, true) == 0)
								{
									foreach (XmlNode xnCmnNode in xnChildNode.ParentNode.ChildNodes)
									{
										if (xnCmnNode.Name.Equals("commonSA:Node"))
										{
											parentName = xnCmnNode.Attributes["name"].Value;
											try
											{
												if (xnCmnNode.Attributes["descId"] != null)
												{
													if (resourceManager != null &&
														resourceManager.GetString(xnCmnNode.Attributes["descId"].Value) != null)
														menuDesc = resourceManager.GetString(xnCmnNode.Attributes["descId"].Value);
													else
														menuDesc = xnCmnNode.Attributes["descId"].Value;
												}
											}
											catch{}
											try
											{
												// As with the function caption, the id is the
												// fallback when descId gives no text.
												if (menuDesc == null || menuDesc == "")
												{
													if (resourceManager != null &&
														resourceManager.GetString(xnCmnNode.Attributes["id"].Value) != null)
														menuDesc = resourceManager.GetString(xnCmnNode.Attributes["id"].Value);
													else
														menuDesc = xnCmnNode.Attributes["id"].Value;
												}
											}
											catch{}
											functionGroupFound = true;
											break;
										}
									}
								}
							}
							catch{}
						}
					}
				}
			}//End of foreach
			//Initialise the root menu
			ParameterMenu menu	= new ParameterMenu(menuName);
			menu.Caption		= menuDescID;	// root level caption is added from FUNCTION's commonSA:Node
											// if in case using resourceManager

			//Create the menu tree with the found function node; without one the menu stays empty
			if (xnFunction != null)
				MenuBuilderForSCL(xnFunction, menu, resourceManager);
			xnFunction = null;

			//if function group is used
			if (parentMenu)
			{
				ParameterMenu fmenu		= new ParameterMenu(parentName);
				fmenu.Caption			= menuDesc;
				fmenu.addMenu(menu);
				return fmenu;	//We return the TOP menu
			}
			else
				return menu;
		}
		
        /// <summary>
		/// Recursive method to build a menuitem tree by using the node parameter to find and traverse through the tree structure below.
		/// </summary>
		/// <param name="n">Node to build menu items upon (with sub menus).</param>
		/// <param name="menu">Parent menu to add the new menu items to.</param>
		/// <param name="resourceManager">Resources for translated menus if any.</param>
		private void MenuBuilderForSCL(XmlNode n, IParameterMenu menu, ResourceManager resourceManager)
		{
			foreach (XmlNode node in n.ChildNodes)
			{
				if (node.NodeType == XmlNodeType.Comment)
					continue;
				
				bool linkable		= false;
				bool hasNoLink		= false;
				bool addMe			= true;
					
				//menuType shows if the menu leaf node is a label or the node can contain a menu structure 
				try
				{
					// "menu_item_nolink" and "menu_header" both leave the menu unlinked, as does a
					// node without menuType or "link"; any other menuType with a link keeps addMe
					// true.
					if (node.Attributes["menuType"] != null)
					{
						if (node.Attributes["menuType"].Value.Equals("menu_item_nolink"))
						{
							hasNoLink	= false;
							linkable	= true;
							addMe		= false;
						}
						else if (node.Attributes["menuType"].Value.Equals("menu_header"))
						{
							hasNoLink	= true;
							linkable	= false;
							addMe		= false;
						}
					}
					else
					{
						if (node.Attributes["link"] == null)
						{
							hasNoLink	= false;
							linkable	= true;
							addMe		= false;
						}
					}
				}
				catch{}
				
				IParameterMenu m = null;
				m = new ParameterMenu(node.Attributes["name"].Value);	//name of the menu, selected from the section element
				if (resourceManager != null && resourceManager.GetString(node.Attributes["id"].Value) != null)
                    ((ParameterMenu)m).Caption = resourceManager.GetString(node.Attributes["id"].Value); //caption of the menu
				else
                    ((ParameterMenu)m).Caption = node.Attributes["id"].Value; //caption of the menu
				// The fallback is taken only if the id attribute text is null, which
				// XmlAttribute.Value does not return, so the id usually stands.
				if (((ParameterMenu)m).Caption == null)
                    ((ParameterMenu)m).Caption = node.Attributes["name"].Value;
                ((ParameterMenu)m).Parent = menu; //parent menu
				if (linkable || hasNoLink)
                    ((ParameterMenu)m).LinkedParameter = null;
				// addMe true means the node either has a menuType other than the two unlinked
				// kinds, or has no menuType but a "link" attribute; a missing link then throws.
				if (addMe)
                    ((ParameterMenu)m).LinkedParameter = node.Attributes["link"].Value; //parameter linked to the menu

				((ParameterMenu)menu).addMenu(m);	//Add the menu to the collection in the parent

				//Are there any sub-menus. If so add them. Traverse through them
				if (node.HasChildNodes)
				{
					// Recursion follows the XML depth, so each child element becomes a submenu in
					// document order.
					this.MenuBuilderForSCL(node, m, resourceManager);
				}
			}
		}
		
		/// <summary>
		/// Returns the first XmlNode child node underneath node that is not a comment
		/// </summary>
		/// <param name="node">parent node</param>
		private XmlNode GetFirstNonCommentChildNode(XmlNode node)	
		{
			// Returns null when the node has no children or only comments.
			foreach (XmlNode childNode in node)
			{
				if (childNode.NodeType == XmlNodeType.Comment)
					continue;
				else return childNode;
			}
			return null;
		}

	}//End of public class MenuBuilder
}
