/*
 * Turns one XML menu node into the display state of a WPF menu button and handles its clicks.
 * AnaLizeXML reads the node's attributes and builds a child MenuListData from the same node.
 * AnalizeData then decodes the five-character LayOut code and the comma-separated Data string into
 * a fresh MenuBindData, choosing a style resource and filling the text lines and colours. Click
 * branches on LayOut[4], and for toggles on LayOut[3], to cycle the selected choice, open a child
 * list, page forward, or pass the active value up to the parent list; several paths end in
 * MainWindow.curreneMeasurePanelData.MenuClick. MenuBindData is the notifying object the view
 * binds to, and the private flags isleft, LMR and isUp must match whichever line is coloured
 * SelectColor, because Click reads them to pick the next state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Xml;
using System.ComponentModel;
using System.Windows.Controls;

namespace DM65DeskTop
{
    /// <summary>
    /// Holds one button's parsed configuration, its current ActiveValue and selection flags, and
    /// the MenuBindData it shows. The parameterless constructor builds a hidden placeholder; the
    /// XML constructor builds a real button.
    /// </summary>
    public class MenuButtonData
    {
        /// <summary>
        /// Image paths chosen in AnalizeData from LayOut[2]: '1' selects up, '2' selects down and
        /// '3' selects full; '0' sets no image.
        /// </summary>
        private string image_up = "./Skin/up.png";
        private string image_down = "./Skin/down.png";
        private string image_full = "./Skin/full.png";
        private XmlNode baseXmlNode;
        /// <summary>
        /// AnalizeData replaces this with a new instance on every call, including ReLoad, so a
        /// reference taken earlier points to an object this class no longer updates.
        /// </summary>
        public MenuBindData menuBindData=new MenuBindData();
        /// <summary>
        /// NormalColor paints plain lines, SelectColor the chosen option and NoSelectColor the
        /// options not chosen.
        /// </summary>
        private Brush NormalColor = new SolidColorBrush(Colors.White);
        private Brush SelectColor = new SolidColorBrush(Colors.Yellow);
        private Brush NoSelectColor = new SolidColorBrush(Colors.Gray);
        /// <summary>
        /// Position given by the XML constructor and passed on to ShowNumberControlData; it stays
        /// -1 for placeholders.
        /// </summary>
        public int menuIndex = -1;
        /// <summary>
        /// IsMeasureRangeMenu is set only when the node has a MeasureRangeStr attribute, and only
        /// then is MeasureRangeList filled; otherwise the list stays null.
        /// </summary>
        public bool IsMeasureRangeMenu = false;
        public List<string> MeasureRangeList;
        public ShowNumberControlData numberControlData;
        /// <summary>
        /// DataStr is split on ','. Part 0 is the first or upper text; part 1 is either the second
        /// line or a '|'-separated list of choices. LayOut is read at indexes 1 to 4 (area,
        /// line/image code, mouse type, behaviour). The default "L0000" makes Click ignore the
        /// button, while a missing LayOut attribute leaves "".
        /// </summary>
        public String DataStr = "";
        public String LayOut = "L0000";
        public String MenuType = "";
        public String Bind = "";
        public String image;
        /// <summary>
        /// Text of the current selection; it is the value handed to MenuClick and written into
        /// parent buttons.
        /// </summary>
        public String ActiveValue { get; set; }
        public String ChildRangeStr = "";
        public String clickEventName = "";
        public String cmd = "";
        public String firstCmd = "";
        public String setDefaultValue = "";
        /// <summary>
        /// Both limits fall back to 0 when their attribute is missing and are passed unchanged to
        /// ShowNumberControlData.
        /// </summary>
        public float setMaxValue = 0;
        public float setMinValue = 0;
        public String setUnit;
        /// <summary>
        /// Comma-separated list of commands that SyncDeviceState sends one at a time.
        /// </summary>
        public String syncCmd;
      
        /// <summary>
        /// Lets a child list push its chosen item into this button's second line without touching
        /// any colour or selection flag.
        /// </summary>
        public void ActiveOnlyValue(string value)
        {
            ActiveValue = value;
            menuBindData.Line2_2 = ActiveValue;
        }

        /// <summary>
        /// ActiveLeft and ActiveRight form the two-choice toggle used by mouse type '2'.
        /// ActiveValue takes the chosen text, and isleft records the side so that Click can flip it
        /// next time.
        /// </summary>
        public void ActiveLeft()
        {
            ActiveValue = menuBindData.Line2_2_1;
            menuBindData.Line2_2_1_Color = SelectColor;
            menuBindData.Line2_2_2_Color = NoSelectColor;
            isleft = true;
        }

        public void ActiveRight()
        {
            ActiveValue = menuBindData.Line2_2_2;
            menuBindData.Line2_2_2_Color = SelectColor;
            menuBindData.Line2_2_1_Color = NoSelectColor;
            isleft = false;
        }

        /// <summary>
        /// The three-choice toggle for mouse type '3' stores its position in LMR as -1 for left, 0
        /// for middle and 1 for right; Click moves left to middle to right and back to left.
        /// </summary>
        public void ActiveLMR_left()
        {
            ActiveValue = menuBindData.Line2_3_1;
            menuBindData.Line2_3_1_Color = SelectColor;
            menuBindData.Line2_3_2_Color = NoSelectColor;
            menuBindData.Line2_3_3_Color = NoSelectColor;
            LMR = -1;
        }
        public void ActiveLMR_middle()
        {
            ActiveValue = menuBindData.Line2_3_2;
            menuBindData.Line2_3_1_Color = NoSelectColor;
            menuBindData.Line2_3_2_Color = SelectColor;
            menuBindData.Line2_3_3_Color = NoSelectColor;
            LMR = 0;
        }
        public void ActiveLMR_right()
        {
            ActiveValue = menuBindData.Line2_3_3;
            menuBindData.Line2_3_1_Color = NoSelectColor;
            menuBindData.Line2_3_2_Color = NoSelectColor;
            menuBindData.Line2_3_3_Color = SelectColor;
            LMR = 1;
        }

        /// <summary>
        /// ActiveUp and ActiveDown choose between Line2_1 and Line2_2 for behaviour '2'. The line
        /// not chosen turns gray, not white.
        /// </summary>
        public void ActiveUp()
        {
            ActiveValue = menuBindData.Line2_1;
            menuBindData.Line2_1_Color = SelectColor;
            menuBindData.Line2_2_Color = NoSelectColor;
            isUp = true;
        }
        public void ActiveDown()
        {
            ActiveValue = menuBindData.Line2_2;
            menuBindData.Line2_2_Color = SelectColor;
            menuBindData.Line2_1_Color = NoSelectColor;
            isUp = false;
        }

        /// <summary>
        /// The defaults match the first selection that AnalizeData sets for each toggle kind: left,
        /// left, and upper.
        /// </summary>
        private bool isleft = true;
        private int LMR = -1;
        private bool isUp = true;

        private bool isVisable = true;
        /// <summary>
        /// Maps the flag to Visible or Hidden; in WPF, Hidden still reserves layout space.
        /// AnalizeData sets the backing field directly, so after ReLoad the new MenuBindData shows
        /// the button again even if ProcessRelevanceMenu had hidden it.
        /// </summary>
        public bool IsVisable
        {
            get { return isVisable; }
            set {
                isVisable = value;
                if (isVisable)
                {
                    menuBindData.IsVisible = System.Windows.Visibility.Visible;
                }
                else
                {
                    menuBindData.IsVisible = System.Windows.Visibility.Hidden;
                }
            }
        }


        public MenuListData CurrentMenuListData;
        public MenuListData ChildMenuListData; 

        
        
        /// <summary>
        /// Placeholder button: it gets the MenuStyle_L00 style and is hidden. DataStr stays "" and
        /// LayOut stays "L0000", so Click returns at once.
        /// </summary>
        public MenuButtonData()
        {
            var style = System.Windows.Application.Current.FindResource("MenuStyle_L00") as Style;
            this.menuBindData.BindStyle = style;
            this.IsVisable = false;
        }


        /// <summary>
        /// Order matters here. CurrentMenuListData must be set before AnaLizeXML because the child
        /// list is created with it as its parent, and AnalizeData must run after parsing because it
        /// reads the parsed fields.
        /// </summary>
        public MenuButtonData(XmlNode xmlnode, MenuListData panelData, int posIndex)
        {
            CurrentMenuListData = panelData;
            this.menuIndex = posIndex;

            AnaLizeXML(xmlnode);
            AnalizeData();
        }


        /// <summary>
        /// Rebuilds the display only from the stored fields, without re-reading XML. Selection,
        /// colours and ActiveValue return to their initial layout.
        /// </summary>
        public void ReLoad()
        {
            AnalizeData();
        }
        /// <summary>
        /// Sends each comma-separated part of syncCmd to DMDriver in order; for example, "A,B"
        /// sends A and then B. It does nothing when syncCmd is empty.
        /// </summary>
        public void SyncDeviceState()
        {
            if (ToolServer.IsNotEmpty(syncCmd))
            {
                String[] commandstr = syncCmd.Split(new char[] { ',' });
                foreach (String scmd in commandstr)
                {
                   DMDriver.ControlDevice(scmd);        
                }
              
            }
        }
        

        /// <summary>
        /// Every missing attribute becomes "" for text or 0 for limits, so later code never sees
        /// null from these reads. The one exception is MeasureRangeList, which is left unset.
        /// </summary>
        private void AnaLizeXML(XmlNode node)
        {
            this.baseXmlNode = node;

            XmlAttribute datastr_Xmla = node.Attributes["Data"];
            this.DataStr = datastr_Xmla == null ? "" : datastr_Xmla.Value;

            XmlAttribute layout_Xmla = node.Attributes["LayOut"];
            this.LayOut = layout_Xmla == null ? "" : layout_Xmla.Value;

            XmlAttribute cmd_Xmla = node.Attributes["Cmd"];
            this.cmd = cmd_Xmla == null ? "" : cmd_Xmla.Value;

            XmlAttribute firstcmd_Xmla = node.Attributes["FirstCmd"];
            this.firstCmd = firstcmd_Xmla == null ? "" : firstcmd_Xmla.Value;

            XmlAttribute type_Xmla = node.Attributes["Type"];
            this.MenuType = type_Xmla == null ? "" : type_Xmla.Value;

            XmlAttribute bind_Xmla = node.Attributes["Bind"];
            this.Bind = bind_Xmla == null ? "" : bind_Xmla.Value;
           
            XmlAttribute rangelist_Xmla = node.Attributes["RangeStr"];
            this.ChildRangeStr = rangelist_Xmla == null ? "" : rangelist_Xmla.Value;

            // When both RangeStr and MeasureRangeStr are present, MeasureRangeStr overwrites the
            // range string and marks the button as a measure-range menu.
            XmlAttribute rangestrlist_Xmla = node.Attributes["MeasureRangeStr"];
            if (rangestrlist_Xmla != null)
            {
                this.ChildRangeStr = rangestrlist_Xmla.Value;
                this.IsMeasureRangeMenu = true;
            }
            XmlAttribute clickeventname_Xmla = node.Attributes["Click"];
            this.clickEventName = clickeventname_Xmla == null ? "" : clickeventname_Xmla.Value;

            XmlAttribute defaultvalue_Xmla = node.Attributes["Value"];
            this.setDefaultValue = defaultvalue_Xmla == null ? "" : defaultvalue_Xmla.Value;

            XmlAttribute maxvalue_xmla = node.Attributes["MaxValue"];
            this.setMaxValue = (maxvalue_xmla == null) ? 0 : ToolServer.ToFloat(maxvalue_xmla.Value);

            XmlAttribute minvalue_xmla = node.Attributes["MinValue"];
            this.setMinValue = (minvalue_xmla == null) ? 0 : ToolServer.ToFloat(minvalue_xmla.Value);

            XmlAttribute unit_xmla = node.Attributes["Unit"];
            this.setUnit = (unit_xmla == null) ? "" : unit_xmla.Value;

            XmlAttribute synccmd_xmla = node.Attributes["SyncCmd"];
            this.syncCmd = (synccmd_xmla == null) ? "" : synccmd_xmla.Value;

            // The child list is built from this same node and has, as its parent, the list that
            // contains this button.
            this.ChildMenuListData = new MenuListData(node, this.CurrentMenuListData);
            this.ChildMenuListData.RangeStr = this.ChildRangeStr;
            if (this.IsMeasureRangeMenu)
            {
                this.ChildMenuListData.IsMeasureRangeListData = true;
                // MeasureRangeList takes the non-empty Line1 texts of the child buttons first,
                // then their non-empty Line2_1 texts except "More", each in list order. Children
                // with Line1 "a" and "b" plus one whose Line2_1 is "More" give ["a","b"].
                var FilterList1 = from o in this.ChildMenuListData.menuButtonDataList select o.menuBindData.Line1;
                var FilterList2 = from o in this.ChildMenuListData.menuButtonDataList select o.menuBindData.Line2_1;
                this.MeasureRangeList = (from o in FilterList1 where ToolServer.IsNotEmpty(o) select o).ToList();
                this.MeasureRangeList.AddRange((from o in FilterList2 where ToolServer.IsNotEmpty(o) && o!="More" select o).ToList());
            }
        }


        private void AnalizeData()
        {
            // The state is reset before decoding, so ActiveValue is "" unless a toggle layout sets
            // a starting choice below.
            this.menuBindData = new MenuBindData();
            this.isVisable = true;
            this.ActiveValue = "";
            String layoutstr = this.LayOut;
            // An empty LayOut gets only the L00 style and no text, and every later step is
            // skipped.
            if (layoutstr == "")
            {
                var style = System.Windows.Application.Current.FindResource("MenuStyle_L00") as Style;
                this.menuBindData.BindStyle = style;
                return;
            }
            // Splitting an empty DataStr yields a single empty element, so dataParts[0] always
            // exists, but dataParts[1] does not.
            String[] dataParts = DataStr.Split(new char[] { ',' });


            // These reads need a non-empty LayOut to be at least five characters long.
            char layarea = layoutstr[1];
            char lineCount = layoutstr[2];
            char mouseType = layoutstr[3];
            char specialIconInDashBoard = layoutstr[4];

            // Area '1' is a single line: part 0 of Data with the L10 style.
            if (layarea == '1')
            {
                Style style = System.Windows.Application.Current.FindResource("MenuStyle_L10") as Style;
                this.menuBindData.BindStyle = style;
                this.menuBindData.Line1 = dataParts[0];
                this.menuBindData.Line1_Color = this.NormalColor;

            }
            else if (layarea == '2')
            {
                // choices starts as two nulls. Mouse types '2' and '3' read choices[1] and
                // choices[2], so their Data must look like "label,a|b" or "label,a|b|c".
                String[] choices = new string[2];
                if (dataParts.Count() > 1)
                {
                    choices = dataParts[1].Split(new char[] { '|' });
                }
                // Mouse type '0' shows static text: part 0 on the upper line, an optional image,
                // and part 1 on the lower line if it exists.
                if (mouseType == '0')
                {
                    Style style = System.Windows.Application.Current.FindResource("MenuStyle_L21") as Style;
                    this.menuBindData.BindStyle = style;

                    this.menuBindData.Line2_1 = dataParts[0];
                    this.menuBindData.Line2_1_Color = this.NormalColor;
                    // A lineCount outside '1'..'3' leaves image at its previous value, which is
                    // still copied to Dic_image.
                    if(lineCount!='0')
                    {
                        if (lineCount == '1')
                        {
                            this.image = this.image_up;

                        }
                        else if (lineCount == '2')
                        {
                           this.image = this.image_down;
                        }
                        else if (lineCount == '3')
                        {
                            this.image = this.image_full;
                        }
                        menuBindData.Dic_image = this.image;
                    }
                    if (dataParts.Count() > 1)
                    {
                        menuBindData.Line2_2 = dataParts[1];
                        this.menuBindData.Line2_2_Color = this.NormalColor;
                    }

                    
                }
                else if (mouseType == '1')
                {
                    // Mouse type '1' highlights one of two lines and needs two Data parts. For
                    // example, LayOut "L2112" with Data "On,Off" selects "On" (upper, yellow) with
                    // isUp true; any other behaviour digit starts on "Off".
                    Style style = System.Windows.Application.Current.FindResource("MenuStyle_L21") as Style;
                    this.menuBindData.BindStyle = style;

                    if (lineCount != '0')
                    {
                        if (lineCount == '1')
                        {
                            this.image = this.image_up;

                        }
                        else if (lineCount == '2')
                        {
                            this.image = this.image_down;
                        }
                        else if (lineCount == '3')
                        {
                            this.image = this.image_full;
                        }
                        menuBindData.Dic_image = this.image;
                    }

                    if (LayOut[4]=='2')
                    {
                        this.menuBindData.Line2_1 = dataParts[0];
                        this.menuBindData.Line2_1_Color = this.SelectColor;
                        this.menuBindData.Line2_2 = dataParts[1];
                        this.menuBindData.Line2_2_Color = this.NormalColor;
                        this.ActiveValue = dataParts[0];
                        this.isUp = true;
                    }
                    else
                    {
                        this.menuBindData.Line2_1 = dataParts[0];
                        this.menuBindData.Line2_1_Color = this.NormalColor;
                        this.menuBindData.Line2_2 = dataParts[1];
                        this.menuBindData.Line2_2_Color = this.SelectColor;
                        this.ActiveValue = dataParts[1];
                        this.isUp = false;
                    }
                }
                else if (mouseType == '2')
                {
                    // Mouse type '2' shows a label and two choices with the left one selected. For
                    // example, Data "Mode,A|B" gives "A" in yellow, "B" in gray and ActiveValue
                    // "A".
                    Style style = System.Windows.Application.Current.FindResource("MenuStyle_L22") as Style;
                    this.menuBindData.BindStyle = style;

                    
                    this.menuBindData.Line2_1 = dataParts[0];
                    this.menuBindData.Line2_1_Color = this.NormalColor;

                    this.menuBindData.Line2_2_1 = choices[0];
                    this.menuBindData.Line2_2_1_Color = this.SelectColor;
                    this.menuBindData.Line2_2_2 = choices[1];
                    this.menuBindData.Line2_2_2_Color = this.NoSelectColor;
                    this.ActiveValue = choices[0];
                    this.isleft = true;
                }
                else if (mouseType == '3')
                {
                    // Mouse type '3' shows a label and three choices with the left one selected,
                    // and LMR -1 matches that.
                    Style style = System.Windows.Application.Current.FindResource("MenuStyle_L23") as Style;
                    this.menuBindData.BindStyle = style;

                    this.menuBindData.Line2_1 = dataParts[0];
                    this.menuBindData.Line2_1_Color = this.NormalColor;

                    this.menuBindData.Line2_3_1 = choices[0];
                    this.menuBindData.Line2_3_1_Color = this.SelectColor;
                    this.menuBindData.Line2_3_2 = choices[1];
                    this.menuBindData.Line2_3_2_Color = this.NoSelectColor;
                    this.menuBindData.Line2_3_3 = choices[2];
                    this.menuBindData.Line2_3_3_Color = this.NoSelectColor;
                    this.ActiveValue = choices[0];
                    this.LMR = -1;
                }
            }


            // A "button" type only swaps the style chosen above; the text and colours already set
            // are kept.
            if (MenuType == "button")
            {
                if (layarea == '1')
                {
                    Style style = System.Windows.Application.Current.FindResource("MenuStyle_button_1") as Style;
                    this.menuBindData.BindStyle = style;
                    
                }
                else if (layarea == '2')
                {
                    Style style = System.Windows.Application.Current.FindResource("MenuStyle_button_2") as Style;
                    this.menuBindData.BindStyle = style;

                }
            }
          
             // Behaviour '5' creates a new number control on every AnalizeData call. Behaviour '7'
             // creates one only when none exists, so an existing control survives ReLoad.
             if (LayOut[4] == '5')
            {
                numberControlData = new ShowNumberControlData(setDefaultValue,setMaxValue,setMinValue,setUnit, menuIndex);
            }

            if(LayOut[4]=='7' && numberControlData == null)
            {
              
               numberControlData = new ShowNumberControlData(setDefaultValue, setMaxValue, setMinValue, setUnit, menuIndex);
            }

        }


        /// <summary>
        /// Picks Line1, or Line2_1 when Line1 is empty, and stops if both are empty. Only when the
        /// list has a parent does it write the value into the parent's RangeMenuButtonData, fire
        /// the click and report the range change. Unlike Click, it neither records activeMenuData
        /// nor rebinds the parent panel.
        /// </summary>
        public void SelectRangeMenuData()
        {
            this.ActiveValue = menuBindData.Line1;


            Boolean line1ActiveCheck = ToolServer.IsNullorEmpty(this.ActiveValue);
            if (line1ActiveCheck)
            {
                this.ActiveValue = menuBindData.Line2_1;
            }


            if (ToolServer.IsNullorEmpty(this.ActiveValue))
            {
                return;
            }
           

            if (CurrentMenuListData.ParentMenuListData != null)
            {
                //和菜单一样自动设置当期的菜单项到父菜单附属菜单列表
                CurrentMenuListData.ParentMenuListData.RangeMenuButtonData.ActiveOnlyValue(ActiveValue);
                ProcessMenuClick();

                
                MainWindow.curreneMeasurePanelData.MeasureRangeChage(ActiveValue);
            }

        }



        public void Click()
        {
            
            // Placeholder buttons, buttons with no data or no layout and hidden buttons ignore clicks.
            if (this.DataStr == "" || this.LayOut == "" || this.LayOut == "L0000" || !this.IsVisable)
                return;


            // This is recorded before any branch runs. When a submenu button opens its child list,
            // the recorded button is the one whose second line later receives the child's choice.
            CurrentMenuListData.activeMenuData = this;
            // Behaviour '0' items take their value from Line1, or from Line2_1 when Line1 is
            // empty.
            if (LayOut[4] == '0')    //数据菜单
            {
                this.ActiveValue = menuBindData.Line1;
                Boolean line1ActiveCheck = ToolServer.IsNullorEmpty(this.ActiveValue);
                if (line1ActiveCheck)
                {
                    this.ActiveValue = menuBindData.Line2_1;
                }

                // A "button" item fires its click with that text and skips all handling of the
                // parent list.
                if (MenuType == "button")
                {
                    ProcessMenuClick();
                    return;
                }

                // "Done" returns to the parent list without changing any value; it reads
                // ParentMenuListData without a null check.
                if (DataStr == "Done")
                {
                    CurrentMenuListData.ParentMenuListData.BindToMenuPanel();
                    return;
                }
                // In a top-level list with no parent, the click only records activeMenuData and
                // sets ActiveValue.
                if (CurrentMenuListData.ParentMenuListData != null)
                {
                    //和菜单一样自动设置当期的菜单项到父菜单附属菜单列表
                    CurrentMenuListData.ParentMenuListData.activeMenuData.ActiveOnlyValue(ActiveValue);


                    CurrentMenuListData.ParentMenuListData.BindToMenuPanel();
                    ProcessMenuClick();
                    // A range change is reported only for lists flagged as measure-range lists.
                    if (CurrentMenuListData.IsMeasureRangeListData)
                    {
                        MainWindow.curreneMeasurePanelData.MeasureRangeChage(ActiveValue);
                    }
                }
                return;
            }


            // Behaviour '1' cycles the toggle first, so ProcessRelevanceMenu compares the new
            // ActiveValue. Mouse types other than '2' and '3' skip the cycling but still run the
            // relevance step and the click.
            if(LayOut[4]=='1')
            {

                if (LayOut[3] == '2')
                {
                    if (isleft)
                    {
                        ActiveRight();
                    }
                    else
                    {
                        ActiveLeft();
                    }
                }else if(LayOut[3]=='3')
                {
                    if(LMR==-1)
                    {
                        ActiveLMR_middle();
                    }
                    else if(LMR==0)
                    {
                        ActiveLMR_right();
                    }
                    else if(LMR==1)
                    {
                        ActiveLMR_left();
                    }
                }
               
                ProcessRelevanceMenu();
                ProcessMenuClick();

                return;
            }

            // Behaviour '2' flips between the upper and lower lines and then fires the click with
            // the new value.
            if (LayOut[4] == '2')
            {
                if (isUp)
                {
                    ActiveDown();
                }
                else
                {
                    ActiveUp();
                }
                ProcessMenuClick();
                return;
            }
            // Behaviour '3' shows the child list built in AnaLizeXML.
            if(LayOut[4]=='3') //子菜单菜单
            {
                this.ChildMenuListData.BindToMenuPanel();
                return;
            }
            // Behaviour '4' moves the current list to its next page.
            if(LayOut[4]=='4')//子命令菜单
            {
                CurrentMenuListData.BindNextPage();
                
                return;
            }
            // Behaviour '7' acts only with mouse type '2'. Moving to the right choice shows the
            // number control, creating it if needed, and moving back to the left clears it. Other
            // behaviour digits only record activeMenuData.
            if(LayOut[4]=='7')
            {
                if(LayOut[3]=='2')
                {
                    if (isleft)
                    {
                        ActiveRight();
                        if (numberControlData == null)
                        {
                            numberControlData = new ShowNumberControlData(setDefaultValue, setMaxValue, setMinValue, setUnit, menuIndex);
                        }

                        numberControlData.ShowToControl();
                        
                    }
                    else
                    {
                        ActiveLeft();
                        if(numberControlData!=null)
                              numberControlData.Clear();
                    }


                    ProcessMenuClick();
                }
                
            }

        }

        /// <summary>
        /// Sends the click name, both commands and the current ActiveValue to the measure panel.
        /// </summary>
        private void ProcessMenuClick()
        {
            MainWindow.curreneMeasurePanelData.MenuClick(this.clickEventName, this.cmd, this.firstCmd, ActiveValue);
        }

        /// <summary>
        /// Bind has the form "value/i|j,value2/k", where the indexes point into the current list.
        /// With "On/2|3,Off/4" and ActiveValue "Off", buttons 2 and 3 are hidden and button 4 is
        /// shown; with "On", buttons 2 and 3 are shown and the loop stops, so button 4 is left as
        /// it was. Every entry needs a '/' and numeric, in-range indexes.
        /// </summary>
        private void ProcessRelevanceMenu()
        {
            if (ToolServer.IsNotEmpty(Bind))
            {
               
                String[] childStrArray = Bind.Split(new char[] { ',' });
                foreach (String childString in childStrArray)
                {
                    String[] childArray = childString.Split(new char[]{'/'});
                    String value = childArray[0];
                    List<String> childIndexArray = childArray[1].Split(new char[] { '|' }).ToList();
                    if(ActiveValue==value)
                    {
                        foreach (String childIndex in childIndexArray)
                        {
                            int childIndexintvalue = Int32.Parse(childIndex);
                            CurrentMenuListData.menuButtonDataList[childIndexintvalue].IsVisable = true;
                        }
                        break;
                    }
                    else
                    {
                        foreach (String childIndex in childIndexArray)
                        {
                            int childIndexintvalue = Int32.Parse(childIndex);
                            CurrentMenuListData.menuButtonDataList[childIndexintvalue].IsVisable = false;
                        }
                    }
                }
            }
            
        }


    }



    /// <summary>
    /// The view binds to this object. Every setter stores its value and raises PropertyChanged
    /// under the property's own name.
    /// </summary>
    public class MenuBindData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when a handler is attached. The names passed in must match the
        /// property names, or bound views will not refresh.
        /// </summary>
        protected void OnPropertyChanged(string name)

        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }


        private System.Windows.Style mBindStyle;


        /// <summary>
        /// Starts as Visible, which is why a freshly built MenuBindData shows its button until
        /// IsVisable is set to false.
        /// </summary>
        private Visibility mIsVisible = System.Windows.Visibility.Visible;


        private string mLine1;
        private Brush mLine1_Color;

        private string img;
        private string mLine2_1;
        private Brush mLine2_1_Color;
        private string mLine2_2;
        private Brush mLine2_2_Color;
        private string mLine2_2_1;
        private Brush mLine2_2_1_Color;
        private string mLine2_2_2;
        private Brush mLine2_2_2_Color;
        private string mLine2_3_1;
        private Brush mLine2_3_1_Color;
        private string mLine2_3_2;
        private Brush mLine2_3_2_Color;
        private string mLine2_3_3;
        private Brush mLine2_3_3_Color;


        public System.Windows.Style BindStyle
        {
            get { return mBindStyle; }
            set { mBindStyle = value; OnPropertyChanged("BindStyle"); }
        }
        public Visibility IsVisible
        {
            get { return mIsVisible; }
            set { mIsVisible = value; OnPropertyChanged("IsVisible"); }

        }
        public string Line1
        {
            get { return mLine1; }
            set { mLine1 = value; OnPropertyChanged("Line1"); }
        }
        public Brush Line1_Color
        {
            get { return mLine1_Color; }
            set { mLine1_Color = value; OnPropertyChanged("Line1_Color"); }
        }
        /// <summary>
        /// Holds the image path from MenuButtonData.image; it is set only for area '2' layouts with
        /// a non-zero line code.
        /// </summary>
        public string Dic_image
        {
            get { return img; }
            set { img = value; OnPropertyChanged("Dic_image"); }
        }
        
        
        

        public string Line2_1
        {
            get { return mLine2_1; }
            set { mLine2_1 = value; OnPropertyChanged("Line2_1"); }
        }
        public Brush Line2_1_Color
        {
            get { return mLine2_1_Color; }
            set { mLine2_1_Color = value; OnPropertyChanged("Line2_1_Color"); }
        }

        public string Line2_2
        {
            get { return mLine2_2; }
            set { mLine2_2 = value; OnPropertyChanged("Line2_2"); }
        }
        public Brush Line2_2_Color
        {
            get { return mLine2_2_Color; }
            set { mLine2_2_Color = value; OnPropertyChanged("Line2_2_Color"); }
        }
        public string Line2_2_1
        {
            get { return mLine2_2_1; }
            set { mLine2_2_1 = value; OnPropertyChanged("Line2_2_1"); }
        }
        public Brush Line2_2_1_Color
        {
            get { return mLine2_2_1_Color; }
            set { mLine2_2_1_Color = value; OnPropertyChanged("Line2_2_1_Color"); }
        }
        public string Line2_2_2
        {
            get { return mLine2_2_2; }
            set { mLine2_2_2 = value; OnPropertyChanged("Line2_2_2"); }
        }
        public Brush Line2_2_2_Color
        {
            get { return mLine2_2_2_Color; }
            set { mLine2_2_2_Color = value; OnPropertyChanged("Line2_2_2_Color"); }
        }
        
        

        public string Line2_3_1
        {
            get { return mLine2_3_1; }
            set { mLine2_3_1 = value; OnPropertyChanged("Line2_3_1"); }
        }
        public Brush Line2_3_1_Color
        {
            get { return mLine2_3_1_Color; }
            set { mLine2_3_1_Color = value; OnPropertyChanged("Line2_3_1_Color"); }
        }
        public string Line2_3_2
        {
            get { return mLine2_3_2; }
            set { mLine2_3_2 = value; OnPropertyChanged("Line2_3_2"); }
        }
        public Brush Line2_3_2_Color
        {
            get { return mLine2_3_2_Color; }
            set { mLine2_3_2_Color = value; OnPropertyChanged("Line2_3_2_Color"); }
        }
        public string Line2_3_3
        {
            get { return mLine2_3_3; }
            set { mLine2_3_3 = value; OnPropertyChanged("Line2_3_3"); }
        }
        public Brush Line2_3_3_Color
        {
            get { return mLine2_3_3_Color; }
            set { mLine2_3_3_Color = value; OnPropertyChanged("Line2_3_3_Color"); }
        }

    }
}
