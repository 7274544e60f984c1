/*
 * Tests for the HID Configuration Editor's main form, each building a fresh MainForm and driving
 * it through its private fields and handlers via reflection. The helpers cover four jobs: fetching
 * controls, invoking handlers, producing the form's XML key map, and reading that map back through
 * the form's own parser. The tests cover the startup picture, the context menu, the joystick
 * checkbox, New, Save output, the Open round trip, and the rules for modifiers and key names.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using HID_Configuration_Editor;
using Xunit;

namespace HID_Configuration_Editor.Tests
{
    /// <summary>
    /// Runs each job through MainForm as Main creates it, reaching its private members by reflection.
    /// </summary>
    public class MainFormTests
    {
        #region Helpers
        static T Field<T>(MainForm form, string name)
        {
            // GetField returns null for a misspelled name, so the cast then throws and fails the
            // test rather than passing silently.
            return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        static object Call(object target, string name, params object[] args)
        {
            // Public is included so the same helper reaches public methods on other objects, such
            // as the parser; exceptions thrown inside the call arrive wrapped in
            // TargetInvocationException.
            return target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public)
                .Invoke(target, args);
        }

        /// <summary>
        /// The opening of one key's element as GenerateCode writes it.
        /// </summary>
        static string KeyElement(string key, string modifiers, string usageId)
        {
            // The line break and the exact indentation must match GenerateCode's output character
            // for character, because the tests compare with Contains; any layout change in the
            // output breaks every assertion that uses this helper.
            return "<" + key + ">\r\n         <ACTION>\r\n            <KEYBOARD MODIFIERS = \"" + modifiers + "\" USAGEID = \"" + usageId + "\"/>";
        }

        static string GenerateCode(MainForm form)
        {
            return (string)Call(form, "GenerateCode");
        }

        /// <summary>
        /// Reads the key map with the form's ConfigurationParser. The XML is checked first, so a
        /// broken key map fails the test instead of opening the parser's error dialog.
        /// </summary>
        static XmlNodeList Parse(MainForm form, string keyMap)
        {
            // LoadXml throws XmlException on malformed text, so a broken key map fails here before
            // the parser sees it.
            new XmlDocument().LoadXml(keyMap);
            object parser = Field<object>(form, "configParser");
            return (XmlNodeList)Call(parser, "ReadConfigurationFile", new MemoryStream(Encoding.UTF8.GetBytes(keyMap)));
        }
        #endregion

        [Fact]
        public void Start_LoadsBackgroundPictureFromResource()
        {
            using(MainForm form = new MainForm())
            {
                // The picture is read only after Show, so whatever sets it at startup has run by
                // then.
                form.Show();
                Image background = Field<PictureBox>(form, "picBackground").Image;
                Assert.NotNull(background);
                // The expected size is fixed to the embedded resource image.
                Assert.Equal(new Size(224, 270), background.Size);
            }
        }

        [Fact]
        public void ContextMenuItem_AddsItsTextToFocusedBox()
        {
            using(MainForm form = new MainForm())
            {
                form.Show();
                TextBox box = Field<TextBox>(form, "txtKEY_2");
                box.Text = "shift";
                // A right-button MouseDown on the box marks it as the box the context menu acts
                // on.
                Call(form, "control_MouseDown", box, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
                Field<MenuItem>(form, "menuItem1").PerformClick();
                // The menu item's text plus a trailing space is appended to the existing text, so
                // "shift" becomes "shiftCtrl ", while txtKEY_1 stays empty.
                Assert.Equal("shiftCtrl ", box.Text);
                Assert.Equal("", Field<TextBox>(form, "txtKEY_1").Text);
            }
        }

        [Fact]
        public void JoystickCheckBox_EnablesBoxesWhenUncheckedAndClearsOnToggle()
        {
            string[] names = { "txtKEY_LSK", "txtKEY_RSK", "txtKEY_UP", "txtKEY_DOWN", "txtKEY_LEFT", "txtKEY_RIGHT", "txtKEY_JOY" };
            using(MainForm form = new MainForm())
            {
                CheckBox checkBox = Field<CheckBox>(form, "checkBox1");
                // Setting Checked to false first puts the form in its unchecked state, in which
                // all seven boxes must be enabled and can be typed into.
                checkBox.Checked = false;
                foreach(string name in names)
                {
                    TextBox box = Field<TextBox>(form, name);
                    Assert.True(box.Enabled, name);
                    box.Text = "a";
                }

                // Switching to checked must both disable the seven boxes and clear the text they
                // hold.
                checkBox.Checked = true;
                foreach(string name in names)
                {
                    Assert.False(Field<TextBox>(form, name).Enabled, name);
                    Assert.Equal("", Field<TextBox>(form, name).Text);
                }
            }
        }

        [Fact]
        public void New_ClearsBoxesAndPictureAndDisablesSave()
        {
            using(MainForm form = new MainForm())
            {
                Field<TextBox>(form, "txtKEY_1").Text = "ctrl a";
                Field<TextBox>(form, "txtKEY_CAM").Text = "enter";
                Field<PictureBox>(form, "picScreenImage").Image = new Bitmap(4, 4);
                Field<Button>(form, "btnSave").Enabled = true;
                // Enabling only the button must also enable the Save menu item, so the form keeps
                // the two in step.
                Assert.True(Field<MenuItem>(form, "mnuitmSave").Enabled);

                Field<MenuItem>(form, "mnuitmNew").PerformClick();

                // form.Controls lists only direct children, so text boxes nested inside containers
                // are not checked by this loop.
                foreach(Control c in form.Controls)
                {
                    if(c is TextBox)
                        Assert.Equal("", c.Text);
                }
                Assert.Null(Field<PictureBox>(form, "picScreenImage").Image);
                Assert.False(Field<Button>(form, "btnSave").Enabled);
                Assert.False(Field<MenuItem>(form, "mnuitmSave").Enabled);
            }
        }

        [Fact]
        public void Save_GenerateCodeWritesTypedKeysOnly()
        {
            using(MainForm form = new MainForm())
            {
                Field<TextBox>(form, "txtKEY_1").Text = "ctrl a";
                Field<TextBox>(form, "txtKEY_5").Text = "Shift F5";
                Field<TextBox>(form, "txtKEY_VOL_UP").Text = "alt win 1";

                string code = GenerateCode(form);

                Assert.StartsWith("<!-- Generated with HID Configuration Editor version ", code);
                // Modifier and key names are matched without regard to case: "Shift F5" yields the
                // same kind of element as lower-case input.
                Assert.Contains(KeyElement("KEY_1", "01", "04"), code);
                Assert.Contains(KeyElement("KEY_5", "02", "3e"), code);
                Assert.Contains(KeyElement("KEY_VOL_UP", "12", "1e"), code);
                Assert.DoesNotContain("KEY_2", code);
                // Three elements in total confirms that empty boxes such as txtKEY_2 produce
                // nothing.
                Assert.Equal(3, Parse(form, code).Count);
            }
        }

        [Fact]
        public void Open_ParsedKeyMapGivesBoxTextsBack()
        {
            using(MainForm form = new MainForm())
            {
                Field<TextBox>(form, "txtKEY_1").Text = "ctrl a";
                Field<TextBox>(form, "txtKEY_STAR").Text = "shift f5";
                Field<TextBox>(form, "txtKEY_CAM").Text = "ctrl shift alt win";

                // Cancelling the file dialog keeps what the boxes hold.
                form.Show();
                // A WinForms timer ticks on the UI thread, so it still fires while btnOpen_Click
                // blocks in its modal dialog's message loop, and it closes the first open form
                // that is not the main form.
                Timer cancel = new Timer();
                cancel.Interval = 200;
                cancel.Tick += delegate
                {
                    foreach(Form dialog in Application.OpenForms)
                    {
                        if(dialog != form)
                        {
                            dialog.DialogResult = DialogResult.Cancel;
                            break;
                        }
                    }
                };
                cancel.Start();
                Call(form, "btnOpen_Click", form, EventArgs.Empty);
                // The timer is stopped so that it cannot cancel any later dialog.
                cancel.Stop();
                Assert.Equal("ctrl a", Field<TextBox>(form, "txtKEY_1").Text);

                foreach(XmlNode key in Parse(form, GenerateCode(form)))
                {
                    XmlAttributeCollection attributes = key.FirstChild.FirstChild.Attributes;
                    // MODIFIERS uses the default conversion, while USAGEID on the next line is
                    // parsed as hexadecimal, matching values like "3e".
                    string text = (string)Call(form, "ConvertModifiersToString", Convert.ToInt32(attributes.GetNamedItem("MODIFIERS").Value));
                    text += (string)Call(form, "ConvertUsageIdToString", Convert.ToInt32(attributes.GetNamedItem("USAGEID").Value, 16));
                    // Element names are box names without the "txt" prefix, so each parsed key
                    // writes back into its own box.
                    Field<TextBox>(form, "txt" + key.Name).Text = text;
                }

                Assert.Equal("Ctrl a", Field<TextBox>(form, "txtKEY_1").Text);
                Assert.Equal("Shift f5", Field<TextBox>(form, "txtKEY_STAR").Text);
                // Converting back capitalises the modifier names but keeps the key name's case
                // from the table, and a box holding only modifiers ends with a trailing space.
                Assert.Equal("Ctrl Shift Alt Win ", Field<TextBox>(form, "txtKEY_CAM").Text);
            }
        }

        [Fact]
        public void GenerateCode_ModifierAndKeyNameRules()
        {
            using(MainForm form = new MainForm())
            {
                Field<TextBox>(form, "txtKEY_1").Text = "altgr q";
                Field<TextBox>(form, "txtKEY_2").Text = "shift enterprise";
                Field<TextBox>(form, "txtKEY_3").Text = "ctrl shift";

                string code = GenerateCode(form);

                // "altgr" must yield modifier value 05 on its own.
                Assert.Contains(KeyElement("KEY_1", "05", "14"), code);
                // An unlisted word that merely begins with a key name must not be read as that
                // key; the test pins usage 08 for it.
                Assert.Contains(KeyElement("KEY_2", "02", "08"), code);
                // Modifiers without a key still produce an element, with usage 00.
                Assert.Contains(KeyElement("KEY_3", "03", "00"), code);
            }
        }

        [Fact]
        public void GenerateCode_LeavesOutCharacterOrWordMissingFromTable()
        {
            using(MainForm form = new MainForm())
            {
                Field<TextBox>(form, "txtKEY_4").Text = "#";
                Field<TextBox>(form, "txtKEY_6").Text = "shift ##";
                Field<TextBox>(form, "txtKEY_5").Text = "b";

                XmlNodeList keys = Parse(form, GenerateCode(form));

                // A lone "#" and "shift ##" are dropped entirely, so only the box holding "b"
                // remains in the parsed map.
                Assert.Equal(1, keys.Count);
                Assert.Equal("KEY_5", keys[0].Name);
            }
        }
    }
}
