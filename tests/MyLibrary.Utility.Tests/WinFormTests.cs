/*
 * Tests WinControlExt on a shown form built by LoanForm. It sets and reads control values by names
 * with the prefix dropped, and checks that hidden controls, labels, unknown names and null
 * controls are left alone or give defaults. Each fact builds and disposes its own form, so no
 * state carries over between facts.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using MyLibrary;
using Xunit;

namespace MyLibrary.Utility.Tests
{
    // WinControlExt on a real, shown form: needs an X display (the tests run under xvfb-run).
    public class WinFormTests
    {
        private static Form LoanForm()
        {
            ListBox shelf = new ListBox { Name = "lstShelf" };
            shelf.Items.AddRange(new object[] { "A", "S" });
            // MultiExtended is needed because a list box in SelectionMode.One keeps a single
            // selection, and the tests select "a" and "c" together.
            ListBox tags = new ListBox { Name = "lbxTags", SelectionMode = SelectionMode.MultiExtended };
            tags.Items.AddRange(new object[] { "a", "b", "c" });
            Panel panel = new Panel { Name = "pnlLoan" };
            panel.Controls.AddRange(new Control[]
            {
                new TextBox { Name = "txtTitle" }, new CheckBox { Name = "chkRenewed" }, new RadioButton { Name = "rdoLate" },
                new ComboBox { Name = "cboBranch" }, shelf, tags, new Label { Name = "lblTitle", Text = "Title" },
                new TextBox { Name = "txtNote", Visible = false },
            });
            Form form = new Form();
            form.Controls.Add(panel);
            // Show makes the controls visible. A child's Visible reads false while its form is not
            // shown, so without it the hidden txtNote could not be told apart from the rest.
            form.Show();
            return form;
        }

        [Fact]
        public void ControlValuesAreSetAndReadByNameOnAForm()
        {
            using (Form form = LoanForm())
            {
                // Each key names a control without its three-letter prefix, through the panel:
                // "Title" reaches txtTitle and "Shelf" reaches lstShelf.
                WinControlExt.SetControlsValue(form, new Dictionary<string, string>
                {
                    { "Title", "Dune" }, { "Renewed", "Y" }, { "Late", "true" }, { "Branch", "North" }, { "Shelf", "S" }, { "Tags", "b" },
                });
                Dictionary<string, string> read = new Dictionary<string, string>();
                WinControlExt.GetControlsValue(form, read);
                // Values come back normalized: "Y" and "true" read as "True", and the multi-select
                // list reads as a JSON array. The combo box has no items, yet it keeps "North".
                Assert.Equal(new Dictionary<string, string>
                {
                    { "Title", "Dune" }, { "Renewed", "True" }, { "Late", "True" }, { "Branch", "North" }, { "Shelf", "S" }, { "Tags", "[\"b\"]" },
                }, read);

                ListBox tags = (ListBox)form.Controls.Find("lbxTags", true)[0];
                // Splitting "a;c" on ";" selects both items. Since "b" is not in the new value,
                // only a and c are read back.
                WinControlExt.SetListBoxValue(tags, "a;c", ";", false);
                Assert.Equal("[\"a\",\"c\"]", WinControlExt.GetControlValue(tags));
            }
        }

        [Fact]
        public void HiddenControlsLabelsAndUnknownNamesAreLeftAlone()
        {
            using (Form form = LoanForm())
            {
                WinControlExt.SetControlsValue(form, new Dictionary<string, string> { { "Note", "late" }, { "Title", "Emma" }, { "Author", "Austen" } });
                Dictionary<string, string> read = new Dictionary<string, string>();
                WinControlExt.GetControlsValue(form, read);
                // Hidden txtNote is neither written nor read, the label keeps its text, and the
                // unknown "Author" is ignored.
                Assert.False(read.ContainsKey("Note"));
                Assert.Equal("", form.Controls.Find("txtNote", true)[0].Text);
                Assert.Equal("Title", form.Controls.Find("lblTitle", true)[0].Text);
                Assert.Equal("Emma", read["Title"]);
                Assert.Equal("", WinControlExt.GetControlValue(null));
                Assert.Null(WinControlExt.GetListBoxValue(null));
            }
        }
    }
}
