/*
 * A drop-down that turns a chosen product name into an output value. The position of the chosen
 * name in cProduct_In becomes Value, the code at that position becomes the chamber's shared choice
 * on WhiteBoard, and Value is queued with SetDataToSend for this box's output ID and port. A
 * change made in one box is pushed to every box in windows 1-100, slots 1-32, with the same
 * ChamberType and MakerType, and each of those selects the name whose code matches the shared
 * choice. Focus sets the output: gaining focus or Mark sends Value, while losing focus or Unmark
 * sends 0.
 */
using System;
using System.Windows.Forms;


namespace JalnoNia
{
    #region "ComboBox"

    public class CComboBox : ComboBox    
    {
        #region"Variabler"
        /// <summary>
        /// Output address passed to every SetDataToSend call from this box.
        /// </summary>
        private byte cUtdataID;
        private byte cUtdataPort;
        
        /// <summary>
        /// MakerType and ChamberType decide which boxes in other windows count as peers.
        /// ChamberType also picks Product_Chosen_A or Product_Chosen_B.
        /// </summary>
        private MakerType cMakerType;
        private ChamberType cChamberType;

        private WhiteBoard WB;
        /// <summary>
        /// Compacted lists holding only the non-empty entries, in the order they were set.
        /// messageText fills Items, and code is what other boxes search through getCode.
        /// </summary>
        public string[] messageText = new string[256];
        public string[] code = new string[256];
        /// <summary>
        /// Positional tables filled by setMessage and setCode. A position pairs a name with its
        /// code, and that position is the Value sent.
        /// </summary>
        private string[] cCode_In = new string[256];
        private string[] cProduct_In = new string[256];

        /// <summary>
        /// Next free slot in messageText and code. Setting position 0 resets it to 0.
        /// </summary>
        private int messageText_index;
        private int code_index;

        /// <summary>
        /// Position of the last name matched in cProduct_In; it stays 0 until a match.
        /// </summary>
        private byte Value;
        #endregion

        /// <summary>
        /// Every instance subscribes to the shared WhiteBoard's COM events and to its own focus and
        /// selection events.
        /// </summary>
        public CComboBox()
        {
            InitializeComponent();
            WB = WhiteBoard.GetInstance();
            WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
            WB.COM.Online += new EventOnline(COM_Online);
            this.SelectedIndexChanged += new EventHandler(CComboBox_SelectedIndexChanged);
            this.GotFocus += new EventHandler(CComboBox_GotFocus);
            this.LostFocus += new EventHandler(CComboBox_LostFocus);

            messageText_index = 0;
        }

        /// <summary>
        /// Losing focus always sends 0 for this box's output.
        /// </summary>
        void CComboBox_LostFocus(object sender, EventArgs e)
        {  // when focus is lost always clear data to this Combobox
            WB.SetDataToSend(UtdataID, UtdataPort,0);
        }

        /// <summary>
        /// Runs only while WB.New_window is positive, and decrements it once per focus gain.
        /// </summary>
        void CComboBox_GotFocus(object sender, EventArgs e)
        {  // when New_window > 0
            if (WB.New_window > 0)
            {
                bool firstChambre_with_Stop_codes_init = false;

                // Checks this box's positional codes for the chamber's current choice. An empty
                // choice never counts as a match.
                for (int pos = 0; pos < 256; pos++) 
                {// check if some one in this chambre child windows have stop code
                    if (ChamberType == ChamberType.TypeA)
                        if (cCode_In[pos] == WB.Product_Chosen_A && WB.Product_Chosen_A != "")
                            firstChambre_with_Stop_codes_init = true;
                    
                    if (ChamberType == ChamberType.TypeB)
                        if (cCode_In[pos] == WB.Product_Chosen_B && WB.Product_Chosen_B != "")
                            firstChambre_with_Stop_codes_init = true;
                }
                    
                if (firstChambre_with_Stop_codes_init == false)
                {
                    // If this box lacks the choice, every box with the same chamber whose
                    // compacted code list holds it is focused, whatever its maker. Otherwise, a
                    // non-empty Text sends the current Value.
                    for (int pw = 1; pw < 101; pw++)
                    {
                        if (WB.P.getWindow(pw) != null)
                        {
                            for (int pc = 1; pc < 33; pc++)
                            {
                                if (WB.P.getWindow(pw).getComboBox(pc) != null)
                                {
                                    for (int pos = 0; pos < 256; pos++) 
                                    {
                                        if (ChamberType == ChamberType.TypeA)
                                        {
                                            if (WB.P.getWindow(pw).getComboBox(pc).ChamberType == ChamberType.TypeA
                                                    && WB.P.getWindow(pw).getComboBox(pc).getCode(pos) == WB.Product_Chosen_A
                                                    && WB.Product_Chosen_A != "")
                                                    WB.P.getWindow(pw).getComboBox(pc).Focus();
                                            
                                        }

                                        if (ChamberType == ChamberType.TypeB)
                                        {
                                            if (WB.P.getWindow(pw).getComboBox(pc).ChamberType == ChamberType.TypeB
                                                && WB.P.getWindow(pw).getComboBox(pc).getCode(pos) == WB.Product_Chosen_B
                                                && WB.Product_Chosen_B != "")
                                                    WB.P.getWindow(pw).getComboBox(pc).Focus();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                    if (this.Text != "")
                        WB.SetDataToSend(UtdataID, UtdataPort, Value);

                WB.New_window--;
            }
        }

        /// <summary>
        /// A standard selection change is treated as local (value 0), which makes it fan out to
        /// peers.
        /// </summary>
        void CComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            MyComboboxEventArgs v = new MyComboboxEventArgs();
            v.value = 0;
            CComboBox_SelectedIndexChanged(sender, v);
        }
        
        /// <summary>
        /// e.value 1 marks a sync from a peer, which first shows the name for the shared code.
        /// Value 0 is a local change.
        /// </summary>
        public void CComboBox_SelectedIndexChanged(object sender, MyComboboxEventArgs e)
        {
            try
            {
                int pos = 0;
                // update when type has changed
                if (e.value == 1)
                {
                    if (this.ChamberType == ChamberType.TypeA)
                    {
                        // Walks cCode_In until it finds the shared code, stopping at position 255.
                        for (pos = 0; ((WB.Product_Chosen_A != cCode_In[pos])); pos++)
                            if (pos >= 255)
                                break;

                        this.Text = cProduct_In[pos];
                    }

                    if (this.ChamberType == ChamberType.TypeB)
                    {
                        for (pos = 0; ((WB.Product_Chosen_B != cCode_In[pos])); pos++)
                            if (pos >= 255)
                                break;

                        this.Text = cProduct_In[pos];
                    }
                }

                // Finds the position of the displayed text in cProduct_In, giving up after
                // position 255.
                pos = 0;
                for (; ((this.Text != cProduct_In[pos])); pos++)
                    if (pos >= 255)
                        break;

                // Only a name found in cProduct_In changes Value, the shared choice and the
                // output. Example: Text equal to cProduct_In[3] gives Value 3, stores cCode_In[3]
                // as the chamber's choice and sends 3.
                if (this.Text == cProduct_In[pos])
                {
                    Value = (byte)pos;
                    if (ChamberType == ChamberType.TypeA)
                        WB.Product_Chosen_A = cCode_In[Value];

                    if (ChamberType == ChamberType.TypeB)
                        WB.Product_Chosen_B = cCode_In[Value];

                    WB.SetDataToSend(UtdataID, UtdataPort, Value);
                }

                // Only local changes fan out. Peers, this box included, are called with value 1,
                // so they do not fan out again and the recursion stays one level deep.
                if (e.value == 0)
                    for (pos = 1; pos < 101; pos++)
                        if (WB.P.getWindow(pos) != null)
                            for (int componentid = 1; (componentid < 33); componentid++)
                            {
                                MyComboboxEventArgs v = new MyComboboxEventArgs();
                                v.value = 1;

                                if (WB.P.getWindow(pos).getComboBox(componentid) != null
                                    && WB.P.getWindow(pos).getComboBox(componentid).ChamberType == this.ChamberType
                                    && WB.P.getWindow(pos).getComboBox(componentid).MakerType == this.MakerType)
                                    WB.P.getWindow(pos).getComboBox(componentid).CComboBox_SelectedIndexChanged(sender, v);
                            }

                this.Focus();

                // WhiteBoard listeners are told after this box has taken focus back.
                WB.OnIndexComboBoxChanged(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("ComboBox.CComboBox_SelectedIndexChanged",ex.Message);
            }
        }

        void COM_Online(object sender, EventArgs e)
        {
            // Builds 25 flags, all true, and passes them to WB_InChanged.
            bool [] online = new bool[25];
            for (byte i = 0; i < 25; i++)
                online[i] = true;
            this.WB_InChanged(online);
        }

        #region"Egenskaper"

        public byte UtdataID
        {
            get { return cUtdataID; }

            set
            {
                try
                {
                    cUtdataID = value;
                    //When an Utdata ID is used it must be active
                    WB.setAktivaUt(UtdataID, true);
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("ComboBox.UtdataID",ex.Message);
                }
            }
        }

        public byte UtdataPort
        {
            get { return cUtdataPort; }

            set
            {
                try
                {
                    cUtdataPort = value;
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("ComboBox.UtdataPort",ex.Message);
                }
            }
        }

        #region "Array Items[]"

        /// <summary>
        /// Positions outside 0-255 return "". Positions in range that were never set return null,
        /// not "".
        /// </summary>
        public string getProduct_In(int pos)
        {
            try
            {
                if ((pos >= 0) && (pos <= 255))
                {
                    return cProduct_In[pos];
                }
                return "";
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("ComboBox.getProduct_In", ex.Message);
                return "";
            }
        }

        public string getMessage(int pos)
        {
            try
            {
                if ((pos >= 0) && (pos <= 255))
                {
                    return messageText[pos];
                }
                return "";
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("ComboBox.getMessage", ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Position 0 starts a new fill and clears both name tables. Stores mess at its position,
        /// adds it to messageText only if it is non-empty, then rebuilds Items. Example: setting
        /// positions 0, 1 and 2 to "A", "" and "B" leaves cProduct_In as "A", "", "B" and Items as
        /// A and B.
        /// </summary>
        public void setMessage(int pos, string mess)
        {
            try
            {
                if (pos == 0)
                {   // a new fill: the names of the last fill go
                    messageText_index = 0;
                    Array.Clear(messageText, 0, 256);
                    Array.Clear(cProduct_In, 0, 256);
                }

                if ((pos >= 0) && (pos <= 255))
                    cProduct_In[pos] = mess;

                if ((messageText_index >= 0) && (messageText_index <= 255) && (mess != "")) // for PDA combobox
                {
                    messageText[messageText_index] = mess;
                    messageText_index++;
                }

                // Items are rebuilt from the whole messageText array on every call, skipping null
                // slots.
                this.Items.Clear();
                foreach (String item in messageText)
                {
                    if (item != null)
                        this.Items.Add(item);
                }
            }

            catch (Exception ex)
            {
                WB.NotifyAboutError("ComboBox.setMessage",ex.Message);
            }
        }

        public string getCode(int pos)
        {
            try
            {
                if ((pos >= 0) && (pos <= 255))
                {
                    return code[pos];
                }
                return "";
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("ComboBox.getCode",ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Mirrors setMessage for codes: position 0 clears both code tables, the value is stored
        /// by position, and non-empty codes are appended to code. Items are not touched.
        /// </summary>
        public void setCode(int pos, string mess)
        {
            try
            {
                if (pos == 0)
                {   // a new fill: the codes of the last fill go
                    code_index = 0;
                    Array.Clear(code, 0, 256);
                    Array.Clear(cCode_In, 0, 256);
                }

                if ((pos >= 0) && (pos <= 255))
                    cCode_In[pos] = mess;

                if ((code_index >= 0) && (code_index <= 255) && (mess != ""))  // for PDA combobox
                {
                    code[code_index] = mess;
                    code_index++;
                }
            }

            catch (Exception ex)
            {
                WB.NotifyAboutError("ComboBox.setCode",ex.Message);
            }
        }

        /// <summary>
        /// Positional lookup that matches the indices of getProduct_In, unlike getCode, which reads
        /// the compacted list.
        /// </summary>
        public string getCode_In(int pos)
        {
            try
            {
                if ((pos >= 0) && (pos <= 255))
                {
                    return cCode_In[pos];
                }
                return "";
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("ComboBox.getCode_In", ex.Message);
                return "";
            }
        }

        #endregion

        /// <summary>
        /// TypeA or TypeB selects which shared choice on WhiteBoard this box reads and writes.
        /// </summary>
        public ChamberType ChamberType
        {
            get { return cChamberType; }
            set { cChamberType = value; }
        }

        public MakerType MakerType
        {
            get { return cMakerType; }
            set { cMakerType = value; }
        }


        #endregion

        #region "Componentkod"
        private void InitializeComponent()
        {
        }

        void WB_InChanged(bool[] nyIndataID)
        {
        }
        #endregion
        #region "Operations"
        /// <summary>
        /// Takes focus, shows the name whose code matches the chamber's choice, then sends Value.
        /// Value is not recalculated here; it keeps what the last selection processing stored.
        /// </summary>
        public void Mark(EventArgs e)
        {
            try
            {
                this.Focus();
                int pos = 0;

                if (this.ChamberType == ChamberType.TypeA)
                {

                    for (pos = 0; ((WB.Product_Chosen_A != cCode_In[pos])); pos++)
                        if (pos >= 255)
                            break;
                    string txt = cProduct_In[pos];
                    if (this.Text != txt)
                        this.Text = txt;
                }

                if (this.ChamberType == ChamberType.TypeB)
                {
                    for (pos = 0; ((WB.Product_Chosen_B != cCode_In[pos])); pos++)
                        if (pos >= 255)
                            break;
                    string txt = cProduct_In[pos];
                    if (this.Text != txt)
                        this.Text = txt;
                }

                WB.SetDataToSend(UtdataID, UtdataPort, Value);
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("ComboBox.Mark", ex.Message);
            }
        }

        /// <summary>
        /// Sends 0 for this box's output, the same as losing focus.
        /// </summary>
        public void Unmark(EventArgs e)
        {
            try
            {
                WB.SetDataToSend(UtdataID, UtdataPort, 0);
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("ComboBox.Unmark", ex.Message);
            }
        }
        #endregion
    }
    #endregion
}
