/*
 * Drives MainForm in xUnit tests with no user input: each test shows a form, reaches its private
 * controls by reflection, and calls their protected On methods so the form's own handlers run.
 * Drops become a FileDrop DataObject, key presses go through OnKeyUp, and modal prompts are
 * answered by a timer polling Application.OpenForms while PerformClick waits in the modal loop.
 * The tests rely on MainForm's private field names and defaults, such as two starting patterns
 * with none selected, so a renamed field fails only at run time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Notices.Tests
{
    public class MainFormTests
    {
        private static MainForm Open()
        {
            MainForm form = new MainForm();
            form.Show();
            // Lets the shown form finish pending messages before a test touches its controls.
            Application.DoEvents();
            return form;
        }

        private static T Field<T>(MainForm form, string name)
        {
            // A wrong field name makes GetField return null, so the test fails with a
            // NullReferenceException.
            return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static void Raise(Control control, string handler, EventArgs e)
        {
            // The On methods are protected on Control; invoking them dispatches to any override
            // and fires the events MainForm listens to.
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        private static void Drop(ListView filesListView, string path)
        {
            DataObject data = new DataObject(DataFormats.FileDrop, new string[] { path });
            // Key state and coordinates are zero; only the dropped path matters.
            Raise(filesListView, "OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
        }

        private static void Press(Control control, Keys key)
        {
            Raise(control, "OnKeyUp", new KeyEventArgs(key));
        }

        // Clicks the button and acts on each modal form that opens; returns how many opened.
        private static int Click(Button button, Action<Form> act)
        {
            // A form that has been answered stays in OpenForms until its modal loop ends, so this
            // list keeps later ticks from answering it again and inflating the count.
            List<Form> seen = new List<Form>();
            // A Windows Forms timer ticks on the UI thread, so it still fires inside the modal
            // loop that PerformClick enters, and PerformClick returns once every modal has closed.
            using (Timer timer = new Timer())
            {
                timer.Interval = 50;
                timer.Tick += delegate
                {
                    // Copies OpenForms first because act can close a form and change the
                    // collection mid-enumeration.
                    List<Form> open = new List<Form>();
                    foreach (Form form in Application.OpenForms)
                        open.Add(form);
                    foreach (Form form in open)
                    {
                        // MainForm itself is not modal, so only the prompts and dialogs it opens
                        // are acted on.
                        if (form.Modal && !seen.Contains(form))
                        {
                            seen.Add(form);
                            act(form);
                        }
                    }
                };
                timer.Start();
                button.PerformClick();
            }
            return seen.Count;
        }

        private static int Click(Button button, DialogResult answer)
        {
            // Setting DialogResult on a modal form closes it and hands that answer to the code
            // that opened it.
            return Click(button, box => box.DialogResult = answer);
        }

        private static string TempFolder()
        {
            // A random name keeps parallel or repeated runs apart.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // With a pattern of *.txt, a.txt matches, b.log never does, and sub/c.txt matches only
            // when subfolders are searched.
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "a.txt"), "");
            File.WriteAllText(Path.Combine(folder, "b.log"), "");
            File.WriteAllText(Path.Combine(folder, "sub", "c.txt"), "");
            return folder;
        }

        private static List<string> Paths(ListView filesListView)
        {
            List<string> paths = new List<string>();
            foreach (ListViewItem item in filesListView.Items)
                paths.Add(item.SubItems[1].Text);
            return paths;
        }

        private static void AddFile(MainForm form)
        {
            // The test assembly's own file is used because it is sure to exist.
            Drop(Field<ListView>(form, "filesListView"), typeof(MainForm).Assembly.Location);
        }

        [Fact]
        public void MainWindowOpens()
        {
            using (MainForm form = Open())
                Assert.True(form.Visible);
        }

        [Fact]
        public void DroppedFileIsListedWithItsPath()
        {
            using (MainForm form = Open())
            {
                string path = typeof(MainForm).Assembly.Location;
                AddFile(form);
                Assert.Equal(new[] { path }, Paths(Field<ListView>(form, "filesListView")));
            }
        }

        [Fact]
        public void DroppedFolderListsFilesMatchingPatterns()
        {
            string folder = TempFolder();
            using (MainForm form = Open())
            {
                ListView files = Field<ListView>(form, "filesListView");
                ListView patterns = Field<ListView>(form, "patternsListView");
                TextBox patternBox = Field<TextBox>(form, "patternTextBox");
                // Delete removes only selected items, so the first item is selected before each
                // press until the defaults are gone.
                while (patterns.Items.Count > 0)
                {
                    patterns.Items[0].Selected = true;
                    Press(patterns, Keys.Delete);
                }
                patternBox.Text = "*.txt";
                Press(patternBox, Keys.Return);

                Drop(files, folder);
                Assert.Equal(new[] { Path.Combine(folder, "a.txt") }, Paths(files));

                // Clearing here keeps the second drop's result apart from the first.
                files.Items.Clear();
                // Checking a pattern makes the drop search subfolders too, which brings in
                // sub/c.txt.
                patterns.Items[0].Checked = true;
                Drop(files, folder);
                List<string> found = Paths(files);
                // Sorted because folder listing order is not fixed.
                found.Sort();
                Assert.Equal(new[] { Path.Combine(folder, "a.txt"), Path.Combine(folder, "sub", "c.txt") }, found);
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void EnterInPatternBoxAddsItsText()
        {
            using (MainForm form = Open())
            {
                ListView patterns = Field<ListView>(form, "patternsListView");
                TextBox patternBox = Field<TextBox>(form, "patternTextBox");
                int count = patterns.Items.Count;
                // An empty box adds nothing, so the count is unchanged.
                Press(patternBox, Keys.Return);
                Assert.Equal(count, patterns.Items.Count);

                patternBox.Text = "*.dat";
                Press(patternBox, Keys.Return);
                Assert.Equal("*.dat", patterns.Items[count].Text);
            }
        }

        [Fact]
        public void DeleteKeyRemovesSelectedItem()
        {
            using (MainForm form = Open())
            {
                ListView patterns = Field<ListView>(form, "patternsListView");
                ListView files = Field<ListView>(form, "filesListView");
                string first = patterns.Items[0].Text;
                // Nothing is selected at start, so this press removes nothing and both defaults
                // remain.
                Press(patterns, Keys.Delete);
                Assert.Equal(2, patterns.Items.Count);
                patterns.Items[1].Selected = true;
                Press(patterns, Keys.Delete);
                // Removing the second of two items leaves only the first.
                Assert.Equal(first, ((ListViewItem)Assert.Single(patterns.Items)).Text);

                AddFile(form);
                files.Items[0].Selected = true;
                Press(files, Keys.Delete);
                Assert.Empty(files.Items);
            }
        }

        [Fact]
        public void ClearListAsksBeforeEmptying()
        {
            using (MainForm form = Open())
            {
                ListView files = Field<ListView>(form, "filesListView");
                Button clearButton = Field<Button>(form, "clearButton");
                // A prompt appears even when the list is already empty.
                Assert.Equal(1, Click(clearButton, DialogResult.OK));
                Assert.Empty(files.Items);

                AddFile(form);
                // Answering No keeps the file, and Yes then clears it.
                Assert.Equal(1, Click(clearButton, DialogResult.No));
                Assert.Single(files.Items);
                Assert.Equal(1, Click(clearButton, DialogResult.Yes));
                Assert.Empty(files.Items);
            }
        }

        [Fact]
        public void AddRulesNeedsFilesADirectionAndYes()
        {
            using (MainForm form = Open())
            {
                Button addRulesButton = Field<Button>(form, "addRulesButton");
                // With no files, the click still opens one prompt.
                Assert.Equal(1, Click(addRulesButton, DialogResult.OK));

                AddFile(form);
                Field<CheckBox>(form, "inboundCheckBox").Checked = false;
                Field<CheckBox>(form, "outboundCheckBox").Checked = false;
                // With a file but neither direction checked, one prompt opens again.
                Assert.Equal(1, Click(addRulesButton, DialogResult.OK));

                Field<CheckBox>(form, "outboundCheckBox").Checked = true;
                // With a file and a direction, the click opens a yes/no prompt, and the test
                // declines it.
                Assert.Equal(1, Click(addRulesButton, DialogResult.No));
            }
        }

        [Fact]
        public void TipsCheckboxTurnsToolTipsOff()
        {
            using (MainForm form = Open())
            {
                CheckBox disableTips = Field<CheckBox>(form, "disableTipsCheckBox");
                ToolTip toolTip = Field<ToolTip>(form, "toolTip");
                disableTips.Checked = true;
                // Checking the box turns the ToolTip off, and clearing it turns it back on.
                Assert.False(toolTip.Active);
                disableTips.Checked = false;
                Assert.True(toolTip.Active);
            }
        }

        [Fact]
        public void NoticeButtonOpensNoticeDialog()
        {
            using (MainForm form = Open())
            {
                Form dialog = null;
                // The dialog's accept button carries DialogResult.OK, so clicking it closes the
                // dialog and it is no longer visible.
                Assert.Equal(1, Click(Field<Button>(form, "noticeButton"), opened =>
                {
                    dialog = opened;
                    ((Button)opened.AcceptButton).PerformClick();
                }));
                Assert.IsType<NoticeDialog>(dialog);
                Assert.False(dialog.Visible);
            }
        }

        [Fact]
        public void PatternMenuAddsAndRemovesPatterns()
        {
            using (MainForm form = Open())
            {
                ListView patterns = Field<ListView>(form, "patternsListView");
                Field<TextBox>(form, "patternTextBox").Text = "*.dat";
                Field<ToolStripMenuItem>(form, "addMenuItem").PerformClick();
                // The two defaults put the new pattern at index 2.
                Assert.Equal("*.dat", patterns.Items[2].Text);

                patterns.Items[2].Selected = true;
                // The menu item removes the selected pattern, leaving the two defaults.
                Field<ToolStripMenuItem>(form, "removeMenuItem").PerformClick();
                Assert.Equal(2, patterns.Items.Count);
            }
        }
    }
}
