/*
 * A Windows Forms editor that maps each key of a remote control to a keyboard combination and
 * saves the map as a tar package. Each TextBox whose name starts with "txtKEY_" holds modifier
 * words and one key name. GenerateCode turns those boxes into an XML key map, using the usage IDs
 * in hidTable. btnSave_Click writes that XML and the screen image to temporary files, packs both
 * into the chosen file, then deletes the temporaries. btnOpen_Click reverses this: it reads the
 * package, shows the image, gets key nodes from configParser and refills the boxes. Context menu
 * items append their text to whichever box has focus.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Reflection;
using ICSharpCode.SharpZipLib.Tar;


namespace HID_Configuration_Editor
{
    public class MainForm : System.Windows.Forms.Form
    {
        #region Members
        private System.Windows.Forms.Label lblOne;
        private System.Windows.Forms.TextBox txtKEY_1;
        private System.Windows.Forms.TextBox txtKEY_2;
        private System.Windows.Forms.Label lblTwo;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtKEY_3;
        private System.Windows.Forms.TextBox txtKEY_4;
        private System.Windows.Forms.Label lblFour;
        private System.Windows.Forms.TextBox txtKEY_5;
        private System.Windows.Forms.TextBox txtKEY_6;
        private System.Windows.Forms.Label lblSix;
        private System.Windows.Forms.Label lblFive;
        private System.Windows.Forms.TextBox txtKEY_8;
        private System.Windows.Forms.TextBox txtKEY_7;
        private System.Windows.Forms.Label lblEight;
        private System.Windows.Forms.Label lblSeven;
        private System.Windows.Forms.Label lblNine;
        private System.Windows.Forms.TextBox txtKEY_9;
        private System.Windows.Forms.TextBox txtKEY_VOL_UP;
        private System.Windows.Forms.TextBox txtKEY_VOL_DOWN;
        private System.Windows.Forms.Label lblPlus;
        private System.Windows.Forms.Label lblMinus;
        private System.Windows.Forms.TextBox txtKEY_CAM;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtKEY_UP;
        private System.Windows.Forms.TextBox txtKEY_LEFT;
        private System.Windows.Forms.TextBox txtKEY_RIGHT;
        private System.Windows.Forms.TextBox txtKEY_DOWN;
        private System.Windows.Forms.TextBox txtKEY_LSK;
        private System.Windows.Forms.TextBox txtKEY_RSK;
        private System.Windows.Forms.Label lblLeftButton;
        private System.Windows.Forms.Label lblRightButton;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Label lblStar;
        private System.Windows.Forms.Label lblHash;
        private System.Windows.Forms.TextBox txtKEY_HASH;
        private System.Windows.Forms.TextBox txtKEY_0;
        private System.Windows.Forms.Label lblZero;
        private System.Windows.Forms.TextBox txtKEY_STAR;
        private System.Windows.Forms.TextBox txtKEY_JOY;
        private System.Windows.Forms.PictureBox picScreenImage;
        private System.Windows.Forms.Button btnLoadImage;
        private System.Windows.Forms.PictureBox picBackground;
        /// <summary>
        /// Static, so every MainForm shares one table; each constructor call replaces it.
        /// GenerateCode looks names up after lowercasing them, so only keys stored in lowercase are
        /// found there.
        /// </summary>
        private static HIDTable hidTable;
        private System.Windows.Forms.SaveFileDialog dlgSave;
        private System.Windows.Forms.ContextMenu contextMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.MenuItem menuItem7;
        private System.Windows.Forms.MenuItem menuItem8;
        private System.Windows.Forms.MenuItem menuItem9;
        private System.Windows.Forms.MenuItem menuItem10;
        private System.Windows.Forms.MenuItem menuItem11;
        private System.Windows.Forms.MenuItem menuItem12;
        private System.Windows.Forms.MenuItem menuItem13;
        private System.Windows.Forms.MenuItem menuItem14;
        private System.Windows.Forms.Button btnOpen;
        /// <summary>
        /// Path of the last image picked in btnLoadImage_Click.
        /// </summary>
        private string hidImageName;
        private System.Windows.Forms.OpenFileDialog dlgLoadImage;
        private System.Windows.Forms.OpenFileDialog dlgOpenConfig;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem15;
        private System.Windows.Forms.MenuItem menuItem19;
        private System.Windows.Forms.MenuItem mnuitmNew;
        private System.Windows.Forms.MenuItem mnuitmOpen;
        private System.Windows.Forms.MenuItem mnuitmSave;
        private System.Windows.Forms.MenuItem mnuitmExit;
        private System.Windows.Forms.CheckBox checkBox1;
        /// <summary>
        /// Turns the ".kcf" entry of an opened package into the list of key nodes that
        /// btnOpen_Click walks.
        /// </summary>
        private ConfigurationParser configParser;
        private System.ComponentModel.Container components = null;
        #endregion

        #region Initialization

		public MainForm()
		{

			// Must run first: both loops below iterate contextMenu1.MenuItems and this.Controls,
			// which it fills.
			InitializeComponent();
            hidTable = new HIDTable();
            configParser = new ConfigurationParser();

            // Add event handlers to the context menu items
            foreach(MenuItem item in contextMenu1.MenuItems)
            {
                item.Click += new System.EventHandler(item_Click);
            }

            // Add event handlers to TextBoxes
            foreach(Control c in this.Controls)
            {
                // Only direct children of the form are visited; every key box is added straight to
                // the form.
                if(c is System.Windows.Forms.TextBox)
                {
                    // Focusing the box on any button press makes the box under the pointer the
                    // focused one, which InsertMenuItemText relies on when a context menu item is
                    // picked.
                    c.MouseDown += new MouseEventHandler(control_MouseDown);
                }
            }
		}

        #endregion Init

        #region Code
        /// <summary>
        /// Builds the whole XML document as one string, with one element per non-empty key box, in
        /// the order the boxes were added to Controls.
        /// </summary>
        string GenerateCode()
        {
            string textToSave = "<!-- Generated with ";
            textToSave += Assembly.GetExecutingAssembly().GetName().Name;
            textToSave += (" version " + Assembly.GetExecutingAssembly().GetName().Version.Major + "." +
                Assembly.GetExecutingAssembly().GetName().Version.Minor + " -->\r\n");
            // Root element. Everything below is indented three spaces per level by indent.
            textToSave += "<BRANENIA_REMOTE_CONTROL_CONFIGURATION VERSION = \"1.0\">\r\n";
            textToSave += indent(1) + "<KEYMAP>\r\n";


            int modifiersCode;
            int usageId;
            foreach(Control c in this.Controls)
            {
                if(c is System.Windows.Forms.TextBox)
                {
                    // Reset per box, so values never carry over from the previous key.
                    modifiersCode = usageId = 0;
                    System.Windows.Forms.TextBox txt = (System.Windows.Forms.TextBox)c;

                    // Lowercasing makes the modifier words and table lookups case-insensitive.
                    string text = txt.Text.ToLower();

                    if(text.Length == 0)
                        continue;

                    string key = txt.Name;
                    // TrimStart removes leading 't' and 'x' characters, not the prefix as a
                    // string: "txtKEY_1" becomes "KEY_1" because 'K' stops the trim.
                    key = key.TrimStart("txt".ToCharArray());

                    int pos;
                    // Each modifier word is removed once so only the key name remains. For
                    // example, "ctrl shift a" gives 2 here and leaves "ctrl  a". Ctrl then adds 1,
                    // making 3, and leaves "  a", which Trim turns into "a".
                    if((pos = text.IndexOf("shift")) >= 0)
                    {
                        modifiersCode += 2;
                        text = text.Remove(pos, "shift".Length);
                    }

                    // "altgr" is tested separately, so Ctrl is not counted on its own when AltGr
                    // is present.
                    if((pos = text.IndexOf("ctrl")) >= 0 &&
                        text.IndexOf("altgr") < 0)
                    {
                        modifiersCode += 1;
                        text = text.Remove(pos, "ctrl".Length);
                    }

                    // Skipped when "altgr" is present; otherwise "alt" would be cut out of
                    // "altgr", leaving a stray "gr".
                    if((pos = text.IndexOf("alt")) >= 0 &&
                        text.IndexOf("altgr") < 0)
                    {
                        modifiersCode += 4;
                        text = text.Remove(pos, "alt".Length);
                    }

                    if((pos = text.IndexOf("altgr")) >= 0)
                    {
                        // 5 is the Ctrl bit (1) plus the Alt bit (4). ConvertModifiersToString
                        // therefore reads it back as "Ctrl Alt ", which saves again as 5.
                        modifiersCode += 5;
                        text = text.Remove(pos, "altgr".Length);
                    }


                    if((pos = text.IndexOf("win")) >= 0)
                    {
                        modifiersCode += 8;
                        text = text.Remove(pos, "win".Length);
                    }


                    // Removes the spaces left where modifier words were cut out.
                    text = text.Trim();

                    // With only modifiers typed, text is empty here and the key is still written
                    // with usage ID 0.
                    if(text.Length != 0)
                    {
                        // A word the table does not know falls back to its first letter, if the
                        // table holds that letter.
                        if(text.Length > 1 && !hidTable.Table.ContainsKey(text) &&
                            hidTable.Table.ContainsKey(text[0].ToString()))
                        {
                            // We need the first letter only
                            usageId = (int)(hidTable.Table[text[0].ToString()]);
                        }
                        else if(hidTable.Table.ContainsKey(text))
                        {
                            // Exact match on the whole remaining word, such as a name from the
                            // context menu.
                            usageId = (int)(hidTable.Table[text]);
                        }
                        else
                        {
                            // Reached for a single character, or a word and its first letter, that
                            // the table does not hold. The key is left out, as nothing of it has
                            // been appended yet.
                            continue;
                        }
                    }

                    // The trimmed control name becomes the element name, for example <KEY_1>.
                    textToSave += indent(2) + "<" + key + ">\r\n";
                    textToSave += indent(3) + "<ACTION>\r\n";
                    // Modifiers are written in decimal with two digits, so 3 becomes "03". The
                    // usage ID is written in lowercase hex, so 4 becomes "04" and 40 becomes "28".
                    // btnOpen_Click parses them with the same bases.
                    textToSave += indent(4) + "<KEYBOARD MODIFIERS = \"" + modifiersCode.ToString().PadLeft(2,'0');
                    textToSave += "\" USAGEID = \"" + usageId.ToString("x").PadLeft(2, '0') + "\"/>\r\n";
                    textToSave += indent(3) + "</ACTION>\r\n";
                    textToSave += indent(2) + "</" + key + ">\r\n";

                }
            }

            textToSave += indent(1) + "</KEYMAP>\r\n";
            textToSave += "</BRANENIA_REMOTE_CONTROL_CONFIGURATION>";

            return textToSave;
        }

        /// <summary>
        /// Returns three spaces per level; indent(2) gives six spaces, and 0 or a negative count
        /// gives "".
        /// </summary>
        static string indent(int times)
        {
            string indent = "";

            for(int i = 0; i < times; i++)
            {
                indent += "   ";
            }
            return indent;
        }
        #endregion
        #region Misc

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose, not from the finalizer
			// path.
			if( disposing )
			{
                if(components != null)
                {
                    components.Dispose();
                }
			}
			base.Dispose( disposing );
		}

        #region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.txtKEY_1 = new System.Windows.Forms.TextBox();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem13 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.menuItem12 = new System.Windows.Forms.MenuItem();
			this.menuItem14 = new System.Windows.Forms.MenuItem();
			this.lblOne = new System.Windows.Forms.Label();
			this.txtKEY_2 = new System.Windows.Forms.TextBox();
			this.lblTwo = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.txtKEY_3 = new System.Windows.Forms.TextBox();
			this.txtKEY_4 = new System.Windows.Forms.TextBox();
			this.lblFour = new System.Windows.Forms.Label();
			this.txtKEY_5 = new System.Windows.Forms.TextBox();
			this.txtKEY_6 = new System.Windows.Forms.TextBox();
			this.lblSix = new System.Windows.Forms.Label();
			this.lblFive = new System.Windows.Forms.Label();
			this.txtKEY_8 = new System.Windows.Forms.TextBox();
			this.txtKEY_7 = new System.Windows.Forms.TextBox();
			this.lblEight = new System.Windows.Forms.Label();
			this.lblSeven = new System.Windows.Forms.Label();
			this.lblNine = new System.Windows.Forms.Label();
			this.txtKEY_9 = new System.Windows.Forms.TextBox();
			this.txtKEY_VOL_UP = new System.Windows.Forms.TextBox();
			this.txtKEY_VOL_DOWN = new System.Windows.Forms.TextBox();
			this.lblPlus = new System.Windows.Forms.Label();
			this.lblMinus = new System.Windows.Forms.Label();
			this.txtKEY_CAM = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtKEY_UP = new System.Windows.Forms.TextBox();
			this.txtKEY_LEFT = new System.Windows.Forms.TextBox();
			this.txtKEY_RIGHT = new System.Windows.Forms.TextBox();
			this.txtKEY_DOWN = new System.Windows.Forms.TextBox();
			this.txtKEY_LSK = new System.Windows.Forms.TextBox();
			this.txtKEY_RSK = new System.Windows.Forms.TextBox();
			this.lblLeftButton = new System.Windows.Forms.Label();
			this.lblRightButton = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnSave = new System.Windows.Forms.Button();
			this.lblStar = new System.Windows.Forms.Label();
			this.lblHash = new System.Windows.Forms.Label();
			this.txtKEY_HASH = new System.Windows.Forms.TextBox();
			this.txtKEY_0 = new System.Windows.Forms.TextBox();
			this.lblZero = new System.Windows.Forms.Label();
			this.txtKEY_STAR = new System.Windows.Forms.TextBox();
			this.txtKEY_JOY = new System.Windows.Forms.TextBox();
			this.picScreenImage = new System.Windows.Forms.PictureBox();
			this.btnLoadImage = new System.Windows.Forms.Button();
			this.dlgLoadImage = new System.Windows.Forms.OpenFileDialog();
			this.picBackground = new System.Windows.Forms.PictureBox();
			this.dlgSave = new System.Windows.Forms.SaveFileDialog();
			this.btnOpen = new System.Windows.Forms.Button();
			this.dlgOpenConfig = new System.Windows.Forms.OpenFileDialog();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem15 = new System.Windows.Forms.MenuItem();
			this.mnuitmNew = new System.Windows.Forms.MenuItem();
			this.mnuitmOpen = new System.Windows.Forms.MenuItem();
			this.mnuitmSave = new System.Windows.Forms.MenuItem();
			this.menuItem19 = new System.Windows.Forms.MenuItem();
			this.mnuitmExit = new System.Windows.Forms.MenuItem();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// txtKEY_1
			// 
			this.txtKEY_1.ContextMenu = this.contextMenu1;
			this.txtKEY_1.Location = new System.Drawing.Point(72, 128);
			this.txtKEY_1.Name = "txtKEY_1";
			this.txtKEY_1.Size = new System.Drawing.Size(70, 20);
			this.txtKEY_1.TabIndex = 0;
			this.txtKEY_1.Text = "";
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItem1,
																						 this.menuItem2,
																						 this.menuItem3,
																						 this.menuItem13,
																						 this.menuItem4,
																						 this.menuItem5,
																						 this.menuItem6,
																						 this.menuItem7,
																						 this.menuItem8,
																						 this.menuItem9,
																						 this.menuItem10,
																						 this.menuItem11,
																						 this.menuItem12,
																						 this.menuItem14});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.Text = "Ctrl";
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.Text = "Alt";
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 2;
			this.menuItem3.Text = "Shift";
			// 
			// menuItem13
			// 
			this.menuItem13.Index = 3;
			this.menuItem13.Text = "Win";
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 4;
			this.menuItem4.Text = "-";
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 5;
			this.menuItem5.Text = "LeftArrow";
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 6;
			this.menuItem6.Text = "RightArrow";
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 7;
			this.menuItem7.Text = "UpArrow";
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 8;
			this.menuItem8.Text = "DownArrow";
			// 
			// menuItem9
			// 
			this.menuItem9.Index = 9;
			this.menuItem9.Text = "-";
			// 
			// menuItem10
			// 
			this.menuItem10.Index = 10;
			this.menuItem10.Text = "Enter";
			// 
			// menuItem11
			// 
			this.menuItem11.Index = 11;
			this.menuItem11.Text = "Delete";
			// 
			// menuItem12
			// 
			this.menuItem12.Index = 12;
			this.menuItem12.Text = "Escape";
			// 
			// menuItem14
			// 
			this.menuItem14.Index = 13;
			this.menuItem14.Text = "Space";
			// 
			// lblOne
			// 
			this.lblOne.Location = new System.Drawing.Point(56, 128);
			this.lblOne.Name = "lblOne";
			this.lblOne.Size = new System.Drawing.Size(16, 23);
			this.lblOne.TabIndex = 1;
			this.lblOne.Text = "1";
			this.lblOne.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtKEY_2
			// 
			this.txtKEY_2.ContextMenu = this.contextMenu1;
			this.txtKEY_2.Location = new System.Drawing.Point(160, 128);
			this.txtKEY_2.Name = "txtKEY_2";
			this.txtKEY_2.Size = new System.Drawing.Size(70, 20);
			this.txtKEY_2.TabIndex = 0;
			this.txtKEY_2.Text = "";
			// 
			// lblTwo
			// 
			this.lblTwo.Location = new System.Drawing.Point(144, 128);
			this.lblTwo.Name = "lblTwo";
			this.lblTwo.Size = new System.Drawing.Size(16, 23);
			this.lblTwo.TabIndex = 1;
			this.lblTwo.Text = "2";
			this.lblTwo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(232, 128);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(16, 23);
			this.label1.TabIndex = 1;
			this.label1.Text = "3";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtKEY_3
			// 
			this.txtKEY_3.ContextMenu = this.contextMenu1;
			this.txtKEY_3.Location = new System.Drawing.Point(248, 128);
			this.txtKEY_3.Name = "txtKEY_3";
			this.txtKEY_3.Size = new System.Drawing.Size(70, 20);
			this.txtKEY_3.TabIndex = 0;
			this.txtKEY_3.Text = "";
			// 
			// txtKEY_4
			// 
			this.txtKEY_4.ContextMenu = this.contextMenu1;
			this.txtKEY_4.Location = new System.Drawing.Point(72, 160);
			this.txtKEY_4.Name = "txtKEY_4";
			this.txtKEY_4.Size = new System.Drawing.Size(70, 20);
			this.txtKEY_4.TabIndex = 0;
			this.txtKEY_4.Text = "";
			// 
			// lblFour
			// 
			this.lblFour.Location = new System.Drawing.Point(56, 160);
			this.lblFour.Name = "lblFour";
			this.lblFour.Size = new System.Drawing.Size(16, 23);
			this.lblFour.TabIndex = 4;
			this.lblFour.Text = "4";
			this.lblFour.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtKEY_5
			// 
			this.txtKEY_5.ContextMenu = this.contextMenu1;
			this.txtKEY_5.Location = new System.Drawing.Point(160, 160);
			this.txtKEY_5.Name = "txtKEY_5";
			this.txtKEY_5.Size = new System.Drawing.Size(70, 20);
			this.txtKEY_5.TabIndex = 0;
			this.txtKEY_5.Text = "";
			// 
			// txtKEY_6
			// 
			this.txtKEY_6.ContextMenu = this.contextMenu1;
			this.txtKEY_6.Location = new System.Drawing.Point(248, 160);
			this.txtKEY_6.Name = "txtKEY_6";
			this.txtKEY_6.Size = new System.Drawing.Size(70, 20);
			this.txtKEY_6.TabIndex = 0;
			this.txtKEY_6.Text = "";
			// 
			// lblSix
			// 
			this.lblSix.Location = new System.Drawing.Point(232, 160);
			this.lblSix.Name = "lblSix";
			this.lblSix.Size = new System.Drawing.Size(16, 23);
			this.lblSix.TabIndex = 1;
			this.lblSix.Text = "6";
			this.lblSix.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblFive
			// 
			this.lblFive.Location = new System.Drawing.Point(144, 160);
			this.lblFive.Name = "lblFive";
			this.lblFive.Size = new System.Drawing.Size(16, 23);
			this.lblFive.TabIndex = 1;
			this.lblFive.Text = "5";
			this.lblFive.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtKEY_8
			// 
			this.txtKEY_8.ContextMenu = this.contextMenu1;
			this.txtKEY_8.Location = new System.Drawing.Point(160, 192);
			this.txtKEY_8.Name = "txtKEY_8";
			this.txtKEY_8.Size = new System.Drawing.Size(70, 20);
			this.txtKEY_8.TabIndex = 0;
			this.txtKEY_8.Text = "";
			// 
			// txtKEY_7
			// 
			this.txtKEY_7.ContextMenu = this.contextMenu1;
			this.txtKEY_7.Location = new System.Drawing.Point(72, 192);
			this.txtKEY_7.Name = "txtKEY_7";
			this.txtKEY_7.Size = new System.Drawing.Size(70, 20);
			this.txtKEY_7.TabIndex = 0;
			this.txtKEY_7.Text = "";
			// 
			// lblEight
			// 
			this.lblEight.Location = new System.Drawing.Point(144, 192);
			this.lblEight.Name = "lblEight";
			this.lblEight.Size = new System.Drawing.Size(16, 23);
			this.lblEight.TabIndex = 1;
			this.lblEight.Text = "8";
			this.lblEight.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblSeven
			// 
			this.lblSeven.Location = new System.Drawing.Point(56, 192);
			this.lblSeven.Name = "lblSeven";
			this.lblSeven.Size = new System.Drawing.Size(16, 23);
			this.lblSeven.TabIndex = 1;
			this.lblSeven.Text = "7";
			this.lblSeven.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblNine
			// 
			this.lblNine.Location = new System.Drawing.Point(232, 192);
			this.lblNine.Name = "lblNine";
			this.lblNine.Size = new System.Drawing.Size(16, 23);
			this.lblNine.TabIndex = 1;
			this.lblNine.Text = "9";
			this.lblNine.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtKEY_9
			// 
			this.txtKEY_9.ContextMenu = this.contextMenu1;
			this.txtKEY_9.Location = new System.Drawing.Point(248, 192);
			this.txtKEY_9.Name = "txtKEY_9";
			this.txtKEY_9.Size = new System.Drawing.Size(70, 20);
			this.txtKEY_9.TabIndex = 0;
			this.txtKEY_9.Text = "";
			// 
			// txtKEY_VOL_UP
			// 
			this.txtKEY_VOL_UP.ContextMenu = this.contextMenu1;
			this.txtKEY_VOL_UP.Location = new System.Drawing.Point(72, 264);
			this.txtKEY_VOL_UP.Name = "txtKEY_VOL_UP";
			this.txtKEY_VOL_UP.Size = new System.Drawing.Size(70, 20);
			this.txtKEY_VOL_UP.TabIndex = 0;
			this.txtKEY_VOL_UP.Text = "";
			// 
			// txtKEY_VOL_DOWN
			// 
			this.txtKEY_VOL_DOWN.ContextMenu = this.contextMenu1;
			this.txtKEY_VOL_DOWN.Location = new System.Drawing.Point(144, 264);
			this.txtKEY_VOL_DOWN.Name = "txtKEY_VOL_DOWN";
			this.txtKEY_VOL_DOWN.Size = new System.Drawing.Size(70, 20);
			this.txtKEY_VOL_DOWN.TabIndex = 0;
			this.txtKEY_VOL_DOWN.Text = "";
			// 
			// lblPlus
			// 
			this.lblPlus.Location = new System.Drawing.Point(56, 264);
			this.lblPlus.Name = "lblPlus";
			this.lblPlus.Size = new System.Drawing.Size(16, 23);
			this.lblPlus.TabIndex = 1;
			this.lblPlus.Text = "+";
			this.lblPlus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblMinus
			// 
			this.lblMinus.Location = new System.Drawing.Point(216, 264);
			this.lblMinus.Name = "lblMinus";
			this.lblMinus.Size = new System.Drawing.Size(16, 23);
			this.lblMinus.TabIndex = 1;
			this.lblMinus.Text = "-";
			this.lblMinus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtKEY_CAM
			// 
			this.txtKEY_CAM.ContextMenu = this.contextMenu1;
			this.txtKEY_CAM.Location = new System.Drawing.Point(288, 264);
			this.txtKEY_CAM.Name = "txtKEY_CAM";
			this.txtKEY_CAM.Size = new System.Drawing.Size(70, 20);
			this.txtKEY_CAM.TabIndex = 0;
			this.txtKEY_CAM.Text = "";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(240, 264);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(48, 23);
			this.label2.TabIndex = 1;
			this.label2.Text = "Camera";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtKEY_UP
			// 
			this.txtKEY_UP.ContextMenu = this.contextMenu1;
			this.txtKEY_UP.Enabled = false;
			this.txtKEY_UP.Location = new System.Drawing.Point(160, 16);
			this.txtKEY_UP.Name = "txtKEY_UP";
			this.txtKEY_UP.Size = new System.Drawing.Size(70, 20);
			this.txtKEY_UP.TabIndex = 0;
			this.txtKEY_UP.Text = "";
			// 
			// txtKEY_LEFT
			// 
			this.txtKEY_LEFT.ContextMenu = this.contextMenu1;
			this.txtKEY_LEFT.Enabled = false;
			this.txtKEY_LEFT.Location = new System.Drawing.Point(88, 40);
			this.txtKEY_LEFT.Name = "txtKEY_LEFT";
			this.txtKEY_LEFT.Size = new System.Drawing.Size(70, 20);
			this.txtKEY_LEFT.TabIndex = 0;
			this.txtKEY_LEFT.Text = "";
			// 
			// txtKEY_RIGHT
			// 
			this.txtKEY_RIGHT.ContextMenu = this.contextMenu1;
			this.txtKEY_RIGHT.Enabled = false;
			this.txtKEY_RIGHT.Location = new System.Drawing.Point(232, 40);
			this.txtKEY_RIGHT.Name = "txtKEY_RIGHT";
			this.txtKEY_RIGHT.Size = new System.Drawing.Size(70, 20);
			this.txtKEY_RIGHT.TabIndex = 0;
			this.txtKEY_RIGHT.Text = "";
			// 
			// txtKEY_DOWN
			// 
			this.txtKEY_DOWN.ContextMenu = this.contextMenu1;
			this.txtKEY_DOWN.Enabled = false;
			this.txtKEY_DOWN.Location = new System.Drawing.Point(160, 64);
			this.txtKEY_DOWN.Name = "txtKEY_DOWN";
			this.txtKEY_DOWN.Size = new System.Drawing.Size(70, 20);
			this.txtKEY_DOWN.TabIndex = 0;
			this.txtKEY_DOWN.Text = "";
			// 
			// txtKEY_LSK
			// 
			this.txtKEY_LSK.ContextMenu = this.contextMenu1;
			this.txtKEY_LSK.Enabled = false;
			this.txtKEY_LSK.Location = new System.Drawing.Point(8, 24);
			this.txtKEY_LSK.Name = "txtKEY_LSK";
			this.txtKEY_LSK.Size = new System.Drawing.Size(70, 20);
			this.txtKEY_LSK.TabIndex = 0;
			this.txtKEY_LSK.Text = "";
			// 
			// txtKEY_RSK
			// 
			this.txtKEY_RSK.ContextMenu = this.contextMenu1;
			this.txtKEY_RSK.Enabled = false;
			this.txtKEY_RSK.Location = new System.Drawing.Point(312, 24);
			this.txtKEY_RSK.Name = "txtKEY_RSK";
			this.txtKEY_RSK.Size = new System.Drawing.Size(70, 20);
			this.txtKEY_RSK.TabIndex = 0;
			this.txtKEY_RSK.Text = "";
			// 
			// lblLeftButton
			// 
			this.lblLeftButton.Location = new System.Drawing.Point(8, 48);
			this.lblLeftButton.Name = "lblLeftButton";
			this.lblLeftButton.Size = new System.Drawing.Size(64, 16);
			this.lblLeftButton.TabIndex = 6;
			this.lblLeftButton.Text = "Left button";
			this.lblLeftButton.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblRightButton
			// 
			this.lblRightButton.Location = new System.Drawing.Point(312, 48);
			this.lblRightButton.Name = "lblRightButton";
			this.lblRightButton.Size = new System.Drawing.Size(72, 16);
			this.lblRightButton.TabIndex = 7;
			this.lblRightButton.Text = "Right button";
			this.lblRightButton.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.groupBox1.Location = new System.Drawing.Point(-24, 320);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(784, 8);
			this.groupBox1.TabIndex = 8;
			this.groupBox1.TabStop = false;
			// 
			// btnSave
			// 
			this.btnSave.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.btnSave.Enabled = false;
			this.btnSave.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSave.Location = new System.Drawing.Point(360, 336);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(72, 23);
			this.btnSave.TabIndex = 9;
			this.btnSave.Text = "Save...";
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			this.btnSave.EnabledChanged += new System.EventHandler(this.btnSave_EnabledChanged);
			// 
			// lblStar
			// 
			this.lblStar.Location = new System.Drawing.Point(56, 224);
			this.lblStar.Name = "lblStar";
			this.lblStar.Size = new System.Drawing.Size(16, 23);
			this.lblStar.TabIndex = 1;
			this.lblStar.Text = "*";
			this.lblStar.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblHash
			// 
			this.lblHash.Location = new System.Drawing.Point(232, 224);
			this.lblHash.Name = "lblHash";
			this.lblHash.Size = new System.Drawing.Size(16, 23);
			this.lblHash.TabIndex = 1;
			this.lblHash.Text = "#";
			this.lblHash.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtKEY_HASH
			// 
			this.txtKEY_HASH.ContextMenu = this.contextMenu1;
			this.txtKEY_HASH.Location = new System.Drawing.Point(248, 224);
			this.txtKEY_HASH.Name = "txtKEY_HASH";
			this.txtKEY_HASH.Size = new System.Drawing.Size(70, 20);
			this.txtKEY_HASH.TabIndex = 0;
			this.txtKEY_HASH.Text = "";
			// 
			// txtKEY_0
			// 
			this.txtKEY_0.ContextMenu = this.contextMenu1;
			this.txtKEY_0.Location = new System.Drawing.Point(160, 224);
			this.txtKEY_0.Name = "txtKEY_0";
			this.txtKEY_0.Size = new System.Drawing.Size(70, 20);
			this.txtKEY_0.TabIndex = 0;
			this.txtKEY_0.Text = "";
			// 
			// lblZero
			// 
			this.lblZero.Location = new System.Drawing.Point(144, 224);
			this.lblZero.Name = "lblZero";
			this.lblZero.Size = new System.Drawing.Size(16, 23);
			this.lblZero.TabIndex = 1;
			this.lblZero.Text = "0";
			this.lblZero.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtKEY_STAR
			// 
			this.txtKEY_STAR.ContextMenu = this.contextMenu1;
			this.txtKEY_STAR.Location = new System.Drawing.Point(72, 224);
			this.txtKEY_STAR.Name = "txtKEY_STAR";
			this.txtKEY_STAR.Size = new System.Drawing.Size(70, 20);
			this.txtKEY_STAR.TabIndex = 0;
			this.txtKEY_STAR.Text = "";
			// 
			// txtKEY_JOY
			// 
			this.txtKEY_JOY.ContextMenu = this.contextMenu1;
			this.txtKEY_JOY.Enabled = false;
			this.txtKEY_JOY.Location = new System.Drawing.Point(160, 40);
			this.txtKEY_JOY.Name = "txtKEY_JOY";
			this.txtKEY_JOY.Size = new System.Drawing.Size(70, 20);
			this.txtKEY_JOY.TabIndex = 0;
			this.txtKEY_JOY.Text = "";
			// 
			// picScreenImage
			// 
			this.picScreenImage.BackColor = System.Drawing.Color.Black;
			this.picScreenImage.Location = new System.Drawing.Point(416, 36);
			this.picScreenImage.Name = "picScreenImage";
			this.picScreenImage.Size = new System.Drawing.Size(176, 220);
			this.picScreenImage.TabIndex = 10;
			this.picScreenImage.TabStop = false;
			// 
			// btnLoadImage
			// 
			this.btnLoadImage.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnLoadImage.Location = new System.Drawing.Point(472, 296);
			this.btnLoadImage.Name = "btnLoadImage";
			this.btnLoadImage.TabIndex = 11;
			this.btnLoadImage.Text = "Load Image...";
			this.btnLoadImage.Click += new System.EventHandler(this.btnLoadImage_Click);
			// 
			// dlgLoadImage
			// 
			this.dlgLoadImage.Filter = "Image Files(*.jpg;*.png;*.gif;*.bmp)|*.jpg;*.jpeg;*.jpe;*.png;*.gif;*.bmp|JPEG Im" +
				"ages (*.jpg;*.jpeg;*.jpe)|*.jpg;*.jpeg;*.jpe|PNG Images (*.png) |*.png|GIF Imag" +
				"es (*.gif)|*.gif|BMP Image (*.bmp)|*.bmp|All files (*.*)|*.*";
			// 
			// picBackground
			// 
			this.picBackground.BackColor = System.Drawing.SystemColors.ControlDark;
			this.picBackground.Location = new System.Drawing.Point(392, 16);
			this.picBackground.Name = "picBackground";
			this.picBackground.Size = new System.Drawing.Size(224, 270);
			this.picBackground.TabIndex = 12;
			this.picBackground.TabStop = false;
			// 
			// dlgSave
			// 
			this.dlgSave.DefaultExt = "kcf";
			this.dlgSave.FileName = "Profile";
			this.dlgSave.Filter = "HID-profile (*.hid)|*.hid";
			// 
			// btnOpen
			// 
			this.btnOpen.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOpen.Location = new System.Drawing.Point(192, 336);
			this.btnOpen.Name = "btnOpen";
			this.btnOpen.TabIndex = 13;
			this.btnOpen.Text = "Open...";
			this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
			// 
			// dlgOpenConfig
			// 
			this.dlgOpenConfig.Filter = "HID Configuration Files (*.hid)|*.hid";
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem15});
			// 
			// menuItem15
			// 
			this.menuItem15.Index = 0;
			this.menuItem15.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.mnuitmNew,
																					   this.mnuitmOpen,
																					   this.mnuitmSave,
																					   this.menuItem19,
																					   this.mnuitmExit});
			this.menuItem15.Text = "&File";
			// 
			// mnuitmNew
			// 
			this.mnuitmNew.Index = 0;
			this.mnuitmNew.Text = "&New";
			this.mnuitmNew.Click += new System.EventHandler(this.mnuitmNew_Click);
			// 
			// mnuitmOpen
			// 
			this.mnuitmOpen.Index = 1;
			this.mnuitmOpen.Text = "&Open...";
			this.mnuitmOpen.Click += new System.EventHandler(this.btnOpen_Click);
			// 
			// mnuitmSave
			// 
			this.mnuitmSave.Enabled = false;
			this.mnuitmSave.Index = 2;
			this.mnuitmSave.Text = "&Save...";
			this.mnuitmSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// menuItem19
			// 
			this.menuItem19.Index = 3;
			this.menuItem19.Text = "-";
			// 
			// mnuitmExit
			// 
			this.mnuitmExit.Index = 4;
			this.mnuitmExit.Text = "&Exit";
			this.mnuitmExit.Click += new System.EventHandler(this.mnuitmExit_Click);
			// 
			// checkBox1
			// 
			this.checkBox1.Checked = true;
			this.checkBox1.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBox1.Location = new System.Drawing.Point(88, 88);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(224, 24);
			this.checkBox1.TabIndex = 14;
			this.checkBox1.Text = "Use joystick and selection keys as mouse";
			this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(624, 370);
			this.Controls.Add(this.checkBox1);
			this.Controls.Add(this.btnOpen);
			this.Controls.Add(this.btnLoadImage);
			this.Controls.Add(this.picScreenImage);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.lblRightButton);
			this.Controls.Add(this.lblLeftButton);
			this.Controls.Add(this.lblOne);
			this.Controls.Add(this.txtKEY_1);
			this.Controls.Add(this.txtKEY_2);
			this.Controls.Add(this.lblTwo);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtKEY_3);
			this.Controls.Add(this.txtKEY_4);
			this.Controls.Add(this.lblFour);
			this.Controls.Add(this.txtKEY_5);
			this.Controls.Add(this.txtKEY_6);
			this.Controls.Add(this.lblSix);
			this.Controls.Add(this.lblFive);
			this.Controls.Add(this.txtKEY_8);
			this.Controls.Add(this.txtKEY_7);
			this.Controls.Add(this.lblEight);
			this.Controls.Add(this.lblSeven);
			this.Controls.Add(this.lblNine);
			this.Controls.Add(this.txtKEY_9);
			this.Controls.Add(this.txtKEY_VOL_UP);
			this.Controls.Add(this.txtKEY_VOL_DOWN);
			this.Controls.Add(this.lblPlus);
			this.Controls.Add(this.lblMinus);
			this.Controls.Add(this.txtKEY_CAM);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtKEY_UP);
			this.Controls.Add(this.txtKEY_LEFT);
			this.Controls.Add(this.txtKEY_RIGHT);
			this.Controls.Add(this.txtKEY_DOWN);
			this.Controls.Add(this.txtKEY_LSK);
			this.Controls.Add(this.txtKEY_RSK);
			this.Controls.Add(this.lblStar);
			this.Controls.Add(this.lblHash);
			this.Controls.Add(this.txtKEY_HASH);
			this.Controls.Add(this.txtKEY_0);
			this.Controls.Add(this.lblZero);
			this.Controls.Add(this.txtKEY_STAR);
			this.Controls.Add(this.txtKEY_JOY);
			this.Controls.Add(this.picBackground);
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimumSize = new System.Drawing.Size(592, 384);
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "HID Configuration Editor";
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Called before Run so that the controls created from here on draw with visual styles.
			System.Windows.Forms.Application.EnableVisualStyles();
			System.Windows.Forms.Application.Run(new MainForm());
		}
        #endregion
        #region Events
        /// <summary>
        /// The image saved below comes from picScreenImage. Save is enabled by btnLoadImage_Click
        /// and btnOpen_Click and disabled by mnuitmNew_Click.
        /// </summary>
        private void btnSave_Click(object sender, System.EventArgs e)
        {
            
            if(dlgSave.ShowDialog() != DialogResult.OK)
                return;

            string textToSave = GenerateCode();

            string filename = dlgSave.FileName;
            // Keeps only the bare file name. The temporary .kcf and .jpg files are therefore
            // created relative to the working directory, while the package goes to the full chosen
            // path.
            string[] splitNames = filename.Split((Path.DirectorySeparatorChar));
            string name = splitNames[splitNames.Length - 1];
            string kcfName;

            // Replace changes every ".hid" in the name, then the result is lowercased:
            // "Profile.hid" becomes "profile.kcf".
            kcfName = name.Replace(".hid", ".kcf");
            kcfName = kcfName.ToLower();
            FileStream fs = File.OpenWrite(kcfName);

            StreamWriter sw = new StreamWriter(fs);
            sw.Write(textToSave);
            // Closing flushes the XML to disk before the tar entry below reads the file back.
            sw.Close();

            // Save the image as JPG
            picScreenImage.Image.Save(name.Replace(".hid", ".jpg"), System.Drawing.Imaging.ImageFormat.Jpeg);

            // To start with, open the HID-file
            FileStream outStream = File.Create(dlgSave.FileName);
            // The package itself is a tar archive written to the full path the user chose.
            TarArchive tarArchive = TarArchive.CreateOutputTarArchive(outStream);

            // Add kcf first and then the image (required)
            TarEntry tarKcfEntry = TarEntry.CreateEntryFromFile(kcfName);
            // The .kcf entry is written before the image.
            tarArchive.WriteEntry(tarKcfEntry, true);

            TarEntry tarImgEntry = TarEntry.CreateEntryFromFile(name.Replace(".hid", ".jpg"));
            // Lowercases only the name inside the archive; the temporary file on disk keeps its
            // original case.
            tarImgEntry.Name = tarImgEntry.Name.ToLower();
            tarArchive.WriteEntry(tarImgEntry, true);
            
            tarArchive.CloseArchive();

            // Clean up
            File.Delete(name.Replace(".hid", ".jpg"));
            File.Delete(kcfName);


        }

        private void MainForm_Load(object sender, System.EventArgs e)
        {
            Assembly thisExe;
            thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            // The background ships as an embedded resource, looked up by its namespace-qualified
            // name.
            Stream file = thisExe.GetManifestResourceStream(@"HID_Configuration_Editor.Background.jpg");
            picBackground.Image = Image.FromStream(file); 
        }

        private void btnLoadImage_Click(object sender, System.EventArgs e)
        {
            if (dlgLoadImage.ShowDialog() == DialogResult.OK) 
            {         
                // The old image is disposed only after the new one is shown, so the picture box
                // never holds a disposed image.
                Image oldImage = picScreenImage.Image;
                picScreenImage.Image = Image.FromFile(dlgLoadImage.FileName);
                if(oldImage != null)
                    oldImage.Dispose();
                hidImageName = dlgLoadImage.FileName;
                // Through btnSave_EnabledChanged this also enables the Save menu item.
                btnSave.Enabled = true;
            }
        }

        /// <summary>
        /// Appends the item's text plus a space, so picking Ctrl then Alt gives "Ctrl Alt ".
        /// GenerateCode later strips these words back out.
        /// </summary>
        private void InsertMenuItemText(MenuItem item)
        {
            foreach(Control c in this.Controls)
            {
                if(c is TextBox && c.Focused == true)
                {
                    c.Text = c.Text + item.Text + " ";
                }
            }
        }

        private void control_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            Control control = (Control) sender;
            control.Focus();
        }

        private void item_Click(object sender, System.EventArgs e)
        {
            InsertMenuItemText((MenuItem)sender);
        }

        /// <summary>
        /// Clears every box first, so keys missing from the package end up empty rather than
        /// keeping old values.
        /// </summary>
        private void btnOpen_Click(object sender, System.EventArgs e)
        {
            // Open the file
            if(dlgOpenConfig.ShowDialog() != DialogResult.OK)
                return;

            // Empty all edit controls
            foreach(Control c in this.Controls)
            {
                if(c is System.Windows.Forms.TextBox)
                {
                    c.Text = "";
                }
            }

            // Read all required data from the file and update UI
            TarInputStream inp = new TarInputStream(File.OpenRead(dlgOpenConfig.FileName));

            XmlNodeList nodes = null;
            TarEntry entry = inp.GetNextEntry();

            bool imageLoaded = false;
            bool configLoaded = false;
            while(entry != null)
            {
                // Any entry whose name lacks ".kcf" is taken as the image.
                if(entry.Name.IndexOf(".kcf") == -1)
                {
                    // Image.FromStream reads from the tar stream, which is positioned at the
                    // current entry's data.
                    picScreenImage.Image = Image.FromStream(inp);
                    imageLoaded = true;
                }
                else
                {
                    nodes = configParser.ReadConfigurationFile(inp);
                    configLoaded = true;
                }

                // Stops once both parts have been seen. Until then, a later entry of the same kind
                // replaces an earlier one.
                if(imageLoaded && configLoaded)
                    break;

                entry = inp.GetNextEntry();
            }

            inp.Close();
            btnSave.Enabled = true;

                XmlNode action, keyboard;
                XmlAttributeCollection attributes;
                // nodes stays null when the package has no ".kcf" entry, and then no box is filled.
                if(nodes == null)
                    return;
                foreach (XmlNode xn in nodes)
                {
                    // Expects the layout GenerateCode writes: key element, then ACTION, then
                    // KEYBOARD carrying the attributes.
                    action = xn.FirstChild;
                    keyboard = action.FirstChild;
                    attributes = keyboard.Attributes;

                    foreach(Control c in this.Controls)
                    {
                        // "txtKEY_1" with "txt" removed gives "KEY_1", which matches the element
                        // name GenerateCode produced for that box.
                        if(c is System.Windows.Forms.TextBox && c.Name.Replace("txt", "") == xn.Name) 
                        {
                            try
                            {
                            // Modifiers are parsed as decimal and USAGEID as hex, as GenerateCode
                            // writes them. For example, "03" and "04" become 3 and 4 before
                            // conversion to text.
                            c.Text += ConvertModifiersToString(Convert.ToInt32(attributes.GetNamedItem("MODIFIERS").Value));
                            c.Text += ConvertUsageIdToString(Convert.ToInt32(attributes.GetNamedItem("USAGEID").Value, 16));
                            }
                            catch(Exception ex)
                            {
                                // Shows the exception together with the raw usage value that was
                                // being parsed.
                                MessageBox.Show(ex.ToString() + "\n\n" + attributes.GetNamedItem("USAGEID").Value);
                            }
                        }
                    }
                }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Tests each bit on its own: 3 gives "Ctrl Shift " and 0 gives "". Every word ends with a
        /// space, so the key name can follow directly.
        /// </summary>
        private string ConvertModifiersToString(int modifiersCode)
        {
            try
            {
                string modifiers = "";
                if((modifiersCode & 1) == 1)
                    modifiers += "Ctrl ";
                
                if((modifiersCode & 2) == 2)
                    modifiers += "Shift ";

                if((modifiersCode & 4) == 4)
                    modifiers += "Alt ";

                if((modifiersCode & 8) == 8)
                    modifiers += "Win ";

                return modifiers;
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return "";
            }

        }

        /// <summary>
        /// Linear search over the table. If several names share one ID, the first one the Hashtable
        /// enumerates is returned. An unknown ID yields "", leaving the box with modifiers only.
        /// </summary>
        private string ConvertUsageIdToString(int id)
        {
            try
            {
                foreach(DictionaryEntry d in hidTable.Table)
                {
                    if((int)d.Value == id)
                        return d.Key.ToString();
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return "";
            }

            return "";
        }

        #endregion Helpers




        private void mnuitmNew_Click(object sender, System.EventArgs e)
        {
            // Empty all edit controls
            foreach(Control c in this.Controls)
            {
                if(c is System.Windows.Forms.TextBox)
                {
                    c.Text = "";
                }
            }

            picScreenImage.Image = null;
            // This also disables the Save menu item through btnSave_EnabledChanged.
            btnSave.Enabled = false;
        }

        private void mnuitmExit_Click(object sender, System.EventArgs e)
        {
            Application.Exit();
        }

        private void checkBox1_CheckedChanged(object sender, System.EventArgs e)
        {
            // The seven joystick and selection boxes start disabled because the box starts
            // checked. Clearing them means GenerateCode skips them as empty.
            txtKEY_LSK.Text = txtKEY_LEFT.Text = txtKEY_UP.Text = txtKEY_DOWN.Text = txtKEY_RIGHT.Text =
                txtKEY_JOY.Text = txtKEY_RSK.Text = "";

            txtKEY_LSK.Enabled = txtKEY_LEFT.Enabled = txtKEY_UP.Enabled = txtKEY_DOWN.Enabled = txtKEY_RIGHT.Enabled =
                txtKEY_JOY.Enabled = txtKEY_RSK.Enabled = !checkBox1.Checked;
        }

        private void btnSave_EnabledChanged(object sender, System.EventArgs e)
        {
            // Keeps the Save menu item in step with the button, which is the only place its state
            // is set after startup.
            mnuitmSave.Enabled = btnSave.Enabled;
        }
    }
}
