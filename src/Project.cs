/*
 * Reads a control-panel project from an XML file and keeps its screens as Windows objects in a
 * fixed array of 100 slots. LoadXML checks that the file exists and parses it. It then runs
 * LoadProjectSettings for the name and start page, LoadWindows to build each screen and its
 * controls, and finally LoadComponentValues. Screens are addressed by 1-based position through
 * getWindow, so position k is slot k-1. ShowWindow pauses every other screen before raising one,
 * and CloseAllWindows and CloseThisShit take things down at shutdown. Failures are reported
 * through the shared WhiteBoard's NotifyAboutError instead of being thrown to the caller.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace JalnoNia
{
	public partial class Project
	{
		/// <summary>
		/// Shared WhiteBoard instance, fetched once in the constructor. It provides error
		/// reporting, the file check, the host form GrundForm and the Setting and Analys_fonster
		/// forms that CloseThisShit releases.
		/// </summary>
		private WhiteBoard WB;
		// Nytt 2011-11-18
	    public Windows[] W = new Windows[100];
	    /// <summary>
	    /// Set from the first Startsida element during loading and exposed through Startsida; it
	    /// stays 0 if the file has no such element.
	    /// </summary>
	    private int cStartsida;
        private string c_name;
        private bool cLocked;

        /// <summary>
        /// Takes the WhiteBoard singleton, which every later method needs for its error reporting.
        /// </summary>
        public Project()
        {
            WB = WhiteBoard.GetInstance();
        }

        /// <summary>
        /// Shutdown runs in three separate try blocks, so a failure in one stage is reported and
        /// the next stage still runs. SaveIniToXML is called first, then the Setting and
        /// Analys_fonster forms are released, the screen slots are emptied, and the WhiteBoard
        /// reference is dropped last.
        /// </summary>
        public void CloseThisShit()
        {
            try
            {
                SaveIniToXML();
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("Project.CloseThisShit1", e.Message);
            }

            try
            {
                // Each form is closed, disposed and then set to null on the WhiteBoard, so a
                // second call skips forms that were already released.
                if (WB.Setting != null)
                {
                    WB.Setting.Close();
                    WB.Setting.Dispose();
                    WB.Setting = null;
                }

                if (WB.Analys_fonster != null)
                {
                    WB.Analys_fonster.Close();
                    WB.Analys_fonster.Dispose();
                    WB.Analys_fonster = null;
                }

                // This only drops the references held in W and does not close the screens;
                // CloseAllWindows is what calls Close on them.
                for (int t = 0; t < 100; t++)
                {
                    W[t] = null;
                }
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("Project.CloseThisShit2", e.Message);
            }

            try
            {
                // After this WB is null, so this should be the last call made on the object: any
                // other method that reaches its error path would have nothing to report through.
                WB = null;
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("Project.CloseThisShit3", e.Message);
            }
        }

        ///////////////////////////////////////////////////////////////////////////////////// 
		public string Name
		{
			// Filled from the first ProjectName element by LoadProjectSettings.
			get { return c_name; }
			set { c_name = value; }
		}

		///////////////////////////////////////////////////////////////////////////////////// 
		public int Startsida
		{
			// Filled from the first Startsida element, parsed as an integer.
			get { return cStartsida; }
			set { cStartsida = value; }
		}

		
		///////////////////////////////////////////////////////////////////////////////////// 
		public Windows getWindow(int pos)
		{
			// Maps a 1-based position to slot pos-1, so pos 1 gives W[0] and pos 100 gives W[99].
			// Out-of-range positions and empty slots both give null, and callers test for null
			// instead of catching an exception.
			try
			{
				if(pos >= 1 && pos <= 100)
				{
					if(W[pos - 1] != null)
						return W[pos-1];			
					else return null;
				}
				else 
					return null;
			}
			catch(Exception e)
			{
				WB.NotifyAboutError("Project.getWindow", e.Message);
				return null;
			}
		}

		///////////////////////////////////////////////////////////////////////////////////// 
		public void ShowWindow(int pos)
		{	
			
			// An empty or out-of-range position shows an error message box and leaves every screen
			// as it was.
			try
			{
				if(this.getWindow(pos) != null)
				{
					// Positions 1 through 100, as getWindow serves them.
					if(pos >= 1 && pos <= 100)
					{
						// verkar kunna krascha men kan inte hitta orsaken: Controlen kan ha ändrats av allt från annat window till ingen alls. Hmmm
						// satte try catch och har inte sett problemet på en vecka. KANSKE laggat p.g.a trycka för mycket på knappar

						for(int i = 1; i <= this.W.Length; i++)
						{
							// Empty slots are skipped here, so gaps in the WinID numbering are
							// harmless.
							if(this.getWindow(i) != null)
								if(i != pos)
								{
									this.getWindow(i).releaseAllControlOnLeaveWindow();
									this.getWindow(i).stopAllVideoCEStreams();
								}
						}
						// The order is Show, BringToFront, set WB.New_window, Focus, and then
						// start the target's video streams. The streams start only after the other
						// screens have stopped theirs. A screen still shown is hidden first, so it is
						// shown anew: its hide time and its settings fields start over.
						if(this.getWindow(pos).Visible) this.getWindow(pos).Hide();
						this.getWindow(pos).Show();
						this.getWindow(pos).BringToFront();
						WB.New_window = 2;
						
						this.getWindow(pos).Focus();
						this.getWindow(pos).startAllVideoCEStreams();
					}
				}
				else MessageBox.Show("Error loading window.\nShowWindow("+pos+")");
			}
			catch(Exception e)
			{
				// An exception from any screen call is reported, and the remaining switching steps
				// for this call are skipped.
				WB.NotifyAboutError("Project.ShowWindow", e.Message);
			}
		}

		///////////////////////////////////////////////////////////////////////////////////// 
		public void CloseAllWindows()
		{
			// Closes each loaded screen in position order. The slots are not cleared, so getWindow
			// still returns the closed objects afterwards.
			try
			{
				// stänger alla window 
				for(int i=1; i<= 100; i++) 
				{
					if(this.getWindow(i) != null)
					{
						this.getWindow(i).Close();
						// Pumps the message queue after each Close so the close is processed
						// before the next screen is handled.
						Application.DoEvents();
					}
				}
			}
			catch(Exception e)
			{
				WB.NotifyAboutError("Project.CloseAllWindows", e.Message);
			}
		}

		///////////////////////////////////////////////////////////////////////////////////// 
		// Load from CXS-file
		public void LoadXML(string FileName)
		{
			try
			{
				// A missing file raises FileNotFoundException, which the catch below turns into an
				// error notification; the caller never sees an exception.
				if(!WB.FileExists(FileName))
				{
					throw new System.IO.FileNotFoundException(FileName + " kan inte hittas.");
				}

				// yes, let's read the contents of the database file
				XmlDocument doc = new XmlDocument();
				// Malformed XML throws here and is reported the same way, and nothing from the
				// file is loaded.
				doc.Load(FileName);
                
				if(doc != null)
				{
                    StopWatch sw = new StopWatch("LoadXML");

					// LoadWindows has to run before LoadComponentValues, because it creates the
					// screens and their controls. The project settings are independent of the
					// screens.
					LoadProjectSettings(doc);
					LoadWindows(doc);
                    LoadComponentValues();					
				}
			}
			catch(Exception e)
			{
				WB.NotifyAboutError("Project.LoadXML", e.Message);
			}
		}


		////////////////////////////////////////////////////////////////////////////////////
		public void LoadProjectSettings(XmlDocument doc)
		{
			// Reads only the first ProjectName and the first Startsida anywhere in the document. A
			// missing element leaves the earlier value in place.
			try
			{
				// Project Name
				XmlNodeList cs = doc.GetElementsByTagName("ProjectName");
				// The Name is assigned before Startsida is parsed, so a bad start page still
				// leaves the new name set.
				if(cs.Count > 0)
				{
					Name = cs[0].InnerText;
				}

				// Startsida
				cs = doc.GetElementsByTagName("Startsida");
				if(cs.Count > 0)
				{
					// For example, "3" becomes 3. Text such as "abc" throws FormatException, which
					// is reported and leaves cStartsida unchanged.
					cStartsida = Convert.ToInt32(cs[0].InnerText);
				}	
			}
			catch(Exception e)
			{
				WB.NotifyAboutError("Project.LoadProjectSettings", e.Message);
			}
		}

		///////////////////////////////////////////////////////////////////////////////////// 
		private void LoadWindows(XmlDocument doc)
		{
			// id is declared outside both loops, so it carries the most recent WinID across child
			// nodes and across Window elements. Every later property goes to that screen, which
			// means WinID must come before the other children. A Window element with no WinID
			// feeds its children into the previous screen. The starting value of 0 makes
			// everything before the first WinID get skipped.
			int id = 0;
			
			try
			{
				// Laddar windows-information
				XmlNodeList ws = doc.GetElementsByTagName("Window");
				for(int i = 0; i < ws.Count; i++)
				{
                    // Pumps messages once per Window element so the UI keeps responding during a
                    // long load.
                    Application.DoEvents();
					// Children are handled in document order. Names that no case matches are
					// ignored, because the switch has no default.
					foreach(XmlNode node in ws[i].ChildNodes)
					{				
						switch(node.Name)
						{								
							case "WinID":
								try
								{
									// For example, WinID 3 creates a new screen in W[2] and adds
									// it to the host form. A repeated WinID puts a fresh screen in
									// the slot, and the earlier one stays among GrundForm's
									// controls.
									id = Convert.ToInt32(node.InnerXml);
									if((id >= 1) && (id <= 100))
									{
										W[id - 1] = new Windows();
									
										// Adding the screen to GrundForm.Controls makes it a child
										// of the host form, and ShowWindow later raises it there.
										WB.GrundForm.Controls.Add(W[id - 1]); 
										
									}
									else
									{
										// A number outside the 100 slots selects no screen, so
										// the Window's other children are skipped.
										id = 0;
									}
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->WinID", e.Message);
								}		
								break;					
							case "WinName":
								try
								{
									// Every property case repeats this range and null check, so
									// data that arrives before a valid WinID is skipped without
									// any message.
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										W[id - 1].WinName = node.InnerXml;
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->WinName", e.Message);
								}				
								break;			
							case "BackColor":
								// Expects three child elements in R, G, B order, each from 0 to
								// 255. A missing child or a bad number is reported, and the
								// loading goes on.
								try
								{
									byte R = Convert.ToByte(node.ChildNodes[0].InnerXml);
									byte G = Convert.ToByte(node.ChildNodes[1].InnerXml);
									byte B = Convert.ToByte(node.ChildNodes[2].InnerXml);

									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										W[id - 1].BackColor = Color.FromArgb(R, G, B);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError("Project.LoadWindows->BackColor", e.Message);
								}
								break;
							case "usePassword":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
									{
										// Only the exact text "-1" means true; "0", "1" or empty
										// text all give false. useLarmTimer and AutomaticHide
										// follow the same rule.
										if(node.InnerXml == "-1")
										{
											W[id - 1].usePassword = true;
										}
										else
										{
											W[id - 1].usePassword = false;
										}
									}
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->usePassword", e.Message);
								}				
								break;
							case "Password":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
									{
										// The element's text is stored unchanged as the screen's
										// password.
										W[id - 1].Password = node.InnerXml;
									}
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->Password", e.Message);
								}				
								break;
							case "Img":
								try
								{
									// The element's text becomes the screen's Background string.
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										W[id - 1].Background = node.InnerXml;
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->Img", e.Message);
								}				
								break;
							case "Width":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										W[id - 1].Width = Convert.ToInt32(node.InnerXml);
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->Width", e.Message);
								}				
								break;
							case "Height":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										W[id - 1].Height = Convert.ToInt32(node.InnerXml);
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->Height", e.Message);
								}				
								break;
							case "LarmID":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										W[id - 1].LarmID = Convert.ToByte(node.InnerXml);
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->LarmID", e.Message);
								}				
								break;
							case "LarmPort":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										W[id - 1].LarmPort = Convert.ToByte(node.InnerXml);
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->LarmPort", e.Message);
								}				
								break;
							case "TriggVal":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
									{
										// Empty text leaves LarmVillkor untouched. The comparisons
										// are exact and case-sensitive, so "equals" or any unknown
										// non-empty text falls through to GREATER_THEN.
										if((node.InnerXml) != "")
										{
											if(node.InnerXml == "EQUALS")
											{
												W[id - 1].LarmVillkor = ETriggVal.EQUALS;
											}
											else if(node.InnerXml == "GREATER_THEN")
											{
												W[id - 1].LarmVillkor = ETriggVal.GREATER_THEN;
											}
											else if(node.InnerXml == "LESS_THEN")
											{
												W[id - 1].LarmVillkor = ETriggVal.LESS_THEN;
											}
											else if(node.InnerXml == "NOT_EQUAL_TO")
											{
												W[id - 1].LarmVillkor = ETriggVal.NOT_EQUAL_TO;
											}
											else
											{
												W[id - 1].LarmVillkor = ETriggVal.GREATER_THEN;
											}
										}
									}
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->TriggVal", e.Message);
								}				
								break;
							case "LarmValue":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										W[id - 1].LarmValue = Convert.ToByte(node.InnerXml);
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->LarmValue", e.Message);
								}				
								break;
							case "LarmSound":
								try
								{
									// The element's text is stored unchanged as the alarm sound.
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										W[id - 1].LarmSound = node.InnerXml;
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->LarmSound", e.Message);
								}				
								break;
							case "useLarmTimer":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
									{
										if(node.InnerXml == "-1")
										{
											W[id - 1].useLarmTimer = true;
										}
										else
										{
											W[id - 1].useLarmTimer = false;
										}
									}
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->useLarmTimer", e.Message);
								}				
								break;
							case "LarmIntervall":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
									{
										// Only positive values are stored. "0" or "-5" keep the
										// screen's existing interval, and non-numeric text throws
										// and is reported.
										if(Convert.ToInt32(node.InnerXml) > 0)
										{
											W[id - 1].LarmIntervall = Convert.ToInt32(node.InnerXml);
										}
									}
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->LarmIntervall", e.Message);
								}				
								break;
							case "LarmFilterTime":
								try
								{
									// Unlike the interval, any integer is accepted here, including
									// zero and negative values.
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										W[id - 1].LarmFiltertid = Convert.ToInt32(node.InnerXml);
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->LarmFilterTime", e.Message);
								}				
								break;
							case "LarmPriority":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										W[id - 1].LarmPrioritet = Convert.ToByte(node.InnerXml);
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->LarmPriority", e.Message);
								}				
								break;
							case "AutomaticHide":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
									{
										if(node.InnerXml == "-1")
										{
											W[id - 1].AutomaticHide = true;
										}
										else
										{
											W[id - 1].AutomaticHide = false;
										}
									}
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->AutomaticHide", e.Message);
								}				
								break;
							case "AutomaticHideTime":
								try
								{
									// Parsed as Int16, so values above 32767 throw and are
									// reported.
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										W[id - 1].HideTimeInSec = Convert.ToInt16(node.InnerXml);
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->AutomaticHideTime", e.Message);
								}				
								break;

							// Board with all the buttons
							case "Btn":
								// Control elements are passed, together with the 1-based id, to a
								// Load method that builds that control on the screen. Each case
								// has its own try, so one bad control is reported and the rest of
								// the file keeps loading.
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										LoadBtns(node, id);			
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->Btn", e.Message);
								}				
								break;

							//Controls
							case "SetTime":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										LoadSetTime(node, id);			
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->SetTime", e.Message);
								}				
								break;
							case "BacklightBtn":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										LoadBacklightButtons(node, id);			
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->BacklightButtons", e.Message);
								}				
								break;
							case "ValueText":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										LoadValueText(node, id);					
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->ValueText", e.Message);
								}				
								break;
                            case "ValueTextImage":
                                try
                                {
                                    if (((id >= 1) && (id <= 101)) && (W[id - 1] != null))
                                        LoadValueTextImage(node, id);
                                }
                                catch (Exception e)
                                {
                                    WB.NotifyAboutError("Project.LoadWindows->ValueTextImage", e.Message);
                                }
                                break;
                            case "ValueTextTimeMode":
                                try
                                {
                                    if (((id >= 1) && (id <= 101)) && (W[id - 1] != null))
                                        LoadValueTextTimeMode(node, id);
                                }
                                catch (Exception e)
                                {
                                    WB.NotifyAboutError("Project.LoadWindows->ValueTextTimeMode", e.Message);
                                }
                                break;
                            case "RemoteValueText":
                                try
                                {
                                    if (((id >= 1) && (id <= 101)) && (W[id - 1] != null))
                                        LoadRemoteValueTextImage(node, id);
                                }
                                catch (Exception e)
                                {
                                    WB.NotifyAboutError("Project.LoadWindows->RemoteValueText", e.Message);
                                }
                                break;
							case "ValueCountReset":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										LoadValueCountReset(node, id);			
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->ValueCountReset", e.Message);
								}				
								break;
							case "ValueTextTime":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										LoadValueTextTime(node, id);			
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->ValueTextTime", e.Message);
								}				
								break;

							case "ValueTextTimePortReset":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										LoadValueTextTimePortReset(node, id);			
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->ValueTextTimePortReset", e.Message);
								}				
								break;

							case "JoyStick":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										LoadJoyStick(node, id);			
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->Joystick", e.Message);
								}				
								break;
							case "Label":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										LoadText(node, id);					
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->Label", e.Message);
								}				
								break;
							case "ChamberText":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										LoadChamberText(node, id);			
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->ChamberText", e.Message);
								}				
								break;
							case "Gauge":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										LoadGauge(node, id);				
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->Gauge", e.Message);
								}				
								break;
							case "MessageBox":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										LoadMessageBox(node, id);					
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->MessageBox", e.Message);
								}				
								break;	
							case "ComboBox":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										LoadComboBox(node, id);					
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->ComboBox", e.Message);
								}				
								break;	
							case "Chamber":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										LoadChamber(node, id);						
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->Chamber", e.Message);
								}				
								break;
								
							//Kurvor
							case "IntervalLog":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										LoadIntervalLogg(node, id);		
							
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->IntervalLog", e.Message);
								}				
								break;
							case "ValueLabel":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										LoadValueLabel(node, id);					
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->ValueLabel", e.Message);
								}				
								break;
							case "BarGraph":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										LoadBarGraph(node, id);		
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->BarGraph", e.Message);
								}				
								break;
							case "CircularCounter":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										LoadCircularCounter(node, id);			
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->CircularCounter", e.Message);
								}				
								break;
							case "Regulator":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										LoadRegulator(node, id);				
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->Regulator", e.Message);
								}				
								break;

							case "ValueTextSettings":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										LoadValueTextSettings(node, id);		
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->LoadValueTextSettings", e.Message);
								}				
								break;

							case "ValdatorAutoSettings":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										LoadValdatorAutomatikSettings(node, id);	
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->LoadValdatorAutomatikSettings", e.Message);
								}				
								break;

                            case "Valdator2023AutoSettings":
                                try
                                {
                                    if (((id >= 1) && (id <= 101)) && (W[id - 1] != null))
                                        LoadValdatorAutomatikSettings2023(node, id);
                                }
                                catch (Exception e)
                                {
                                    WB.NotifyAboutError("Project.LoadWindows->LoadValdatorAutomatikSettings2023", e.Message);
                                }
                                break;

							case "BerlexSettings":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										LoadBerlexSettings(node, id);	
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->LoadBerlexSettings", e.Message);
								}				
								break;
							case "VictronComPort":
								try
								{
									// This case has no id or slot check, so LoadVictronComPort
									// runs even before any WinID, when id is still 0.
									LoadVictronComPort(node, id);	
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->LoadVictron", e.Message);
								}				
								break;
							case "VictronLed":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										LoadVictronLeds(node, id);	
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->LoadVictronLeds", e.Message);
								}				
								break;
							case "VictronButton":
								try
								{
									if(((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										LoadVictronButtons(node, id);	
								}
								catch(Exception e)	
								{
									WB.NotifyAboutError("Project.LoadWindows->LoadVictronButton", e.Message);
								}				
								break;
							case "VictronValueText":
								try
								{
									if (((id >= 1) && (id <= 101)) && (W[id - 1] != null))
										LoadVictronValueTextImage(node, id);
								}
								catch (Exception e)
								{
									WB.NotifyAboutError("Project.LoadWindows->LoadVictronValueTextImg", e.Message);
								}
								break;

                            case "VideoPanelCE":
                                try
                                {
                                    // These video panels are the streams that ShowWindow stops on
                                    // hidden screens and starts on the shown one.
                                    if (((id >= 1) && (id <= 101)) && (W[id - 1] != null))
                                        LoadVideoCE(node, id);
                                }
                                catch (Exception e)
                                {
                                    WB.NotifyAboutError("Project.LoadWindows->LoadVideoCE", e.Message);
                                }
                                break;
						} // switch
					} // foreach
				}
			}
			catch(Exception e)
			{
				// Reached only by errors that no case catches itself, such as a bad BackColor. It
				// ends the loop, and the screens built up to that point stay in W.
				WB.NotifyAboutError("Project.Windows", e.Message);
			}
		}
    }
}
