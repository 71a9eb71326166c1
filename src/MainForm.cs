/*
 * Builds Windows Firewall block rules for programs chosen in a form. Dropped files go straight
 * into the file list. Dropped folders are searched once per wildcard pattern in the side list,
 * recursing into subfolders when that pattern's checkbox is ticked. The rules button turns each
 * listed row into one blocking rule per checked direction, using the row's full path as the
 * application. One progress bar is shared by folder expansion and rule creation, and each run
 * resets it.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using NetFwTypeLib;

namespace Notices
{
    /// <summary>
    /// Holds all state in its controls. The file list's column 0 is the rule name and description,
    /// and subitem 1 is the full path.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Owns the tooltip and the pattern context menu so Dispose can release them together.
        /// </summary>
        private IContainer components;
        private Button addRulesButton;
        private ListView filesListView;
        private ColumnHeader pathColumn;
        private ColumnHeader nameColumn;
        /// <summary>
        /// Each item's text is a search pattern for Directory.EnumerateFiles. Its checkbox selects
        /// AllDirectories instead of TopDirectoryOnly.
        /// </summary>
        private ListView patternsListView;
        private ColumnHeader patternColumn;
        private ContextMenuStrip patternsContextMenu;
        private ToolStripMenuItem addMenuItem;
        private ToolStripMenuItem removeMenuItem;
        private TextBox patternTextBox;
        private GroupBox rulesGroupBox;
        private CheckBox outboundCheckBox;
        private CheckBox inboundCheckBox;
        private ToolTip toolTip;
        /// <summary>
        /// Reset before each batch so its Maximum equals the number of items that batch will step
        /// through.
        /// </summary>
        private ProgressBar progressBar;
        private Button clearButton;
        private CheckBox disableTipsCheckBox;
        private Button noticeButton;

        public MainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on Load and assigns each control its tooltip text.
        /// </summary>
        private void ResetToolTips(object sender, EventArgs e)
        {
            toolTip.SetToolTip(patternsListView, StringDecoder.bp(""));
            toolTip.SetToolTip(patternTextBox, StringDecoder.bp(""));
            toolTip.SetToolTip(filesListView, StringDecoder.bp(""));
            toolTip.SetToolTip(addRulesButton, StringDecoder.bp(""));
            toolTip.SetToolTip(inboundCheckBox, StringDecoder.bp(""));
            toolTip.SetToolTip(outboundCheckBox, StringDecoder.bp(""));
            toolTip.SetToolTip(disableTipsCheckBox, StringDecoder.bp(""));
            toolTip.SetToolTip(noticeButton, StringDecoder.bp(""));
            toolTip.SetToolTip(clearButton, StringDecoder.bp(""));
        }

        /// <summary>
        /// Accepts any dragged data. Whether the data holds file paths is only checked in DragDrop.
        /// </summary>
        private void filesListView_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.All;
        }

        /// <summary>
        /// If the drop carries no file list, the Length access throws and the outer catch shows the
        /// message instead of crashing.
        /// </summary>
        private void filesListView_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                string[] droppedPaths = (string[])e.Data.GetData(DataFormats.FileDrop, true);
                for (int i = 0; i < droppedPaths.Length; i++)
                {
                    // A folder is expanded pattern by pattern. A file matched by two patterns gets
                    // two rows.
                    if (Directory.Exists(droppedPaths[i]))
                    {
                        for (int j = 0; j < patternsListView.Items.Count; j++)
                        {
                            List<string> files;
                            try
                            {
                                // Copying into a List forces the whole enumeration inside this
                                // try. A bad pattern or an unreadable folder is then reported and
                                // that pattern skipped, while the other patterns still run.
                                files = new List<string>(Directory.EnumerateFiles(droppedPaths[i], patternsListView.Items[j].Text, patternsListView.Items[j].Checked ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly));
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                continue;
                            }
                            Application.DoEvents();
                            // Dropping Maximum to 0 first pulls Value down to 0 before the new
                            // range is set.
                            progressBar.Maximum = 0;
                            progressBar.Maximum = files.Count;
                            progressBar.Step = 1;
                            progressBar.Value = 0;
                            foreach (string file in files)
                            {
                                ListViewItem listViewItem = new ListViewItem();
                                // Keeps the text after the last occurrence of the separator. If
                                // the separator is absent, LastIndexOf gives -1, so the substring
                                // starts at 0 and the whole path is kept.
                                listViewItem.Text = StringDecoder.bp("") + file.Substring(file.LastIndexOf(StringDecoder.bp("]")) + 1);
                                listViewItem.SubItems.Add(file);
                                filesListView.Items.Add(listViewItem);
                                progressBar.PerformStep();
                                Application.DoEvents();
                            }
                        }
                    }
                    else
                    {
                        // A path that is not an existing directory is added as is, with no pattern
                        // filtering and no check that the file exists.
                        ListViewItem listViewItem = new ListViewItem();
                        listViewItem.Text = StringDecoder.bp("") + droppedPaths[i].Substring(droppedPaths[i].LastIndexOf(StringDecoder.bp("]")) + 1);
                        listViewItem.SubItems.Add(droppedPaths[i]);
                        filesListView.Items.Add(listViewItem);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void filesListView_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Enter adds the typed text as a new pattern. The box is not cleared and repeated patterns
        /// are allowed. The context menu's Add item reaches this handler through a synthetic Return
        /// key.
        /// </summary>
        private void patternTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (patternTextBox.Text != StringDecoder.bp(""))
            {
                if (e.KeyCode == Keys.Return)
                {
                    patternsListView.Items.Add(patternTextBox.Text);
                }
            }
        }

        /// <summary>
        /// Removes only the first selected pattern. The context menu's Remove item calls this with
        /// a synthetic Delete key.
        /// </summary>
        private void patternsListView_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                if (patternsListView.SelectedIndices.Count > 0)
                {
                    patternsListView.Items.Remove(patternsListView.SelectedItems[0]);
                }
            }
        }

        /// <summary>
        /// Checks in order that the file list is not empty, then that a direction is checked, then
        /// asks for confirmation. For example, three files with both boxes checked give six rules,
        /// run as two passes of three.
        /// </summary>
        private void addRulesButton_Click(object sender, EventArgs e)
        {
            if (filesListView.Items.Count < 1)
            {
                MessageBox.Show(StringDecoder.bp(""), StringDecoder.bp(""), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                if (!inboundCheckBox.Checked && !outboundCheckBox.Checked)
                {
                    MessageBox.Show(StringDecoder.bp(""), StringDecoder.bp(""), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else
                {
                    // Yes is the default button here, so pressing Enter proceeds.
                    if (MessageBox.Show(StringDecoder.bp(""), StringDecoder.bp(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
                    {
                        return;
                    }
                    if (inboundCheckBox.Checked)
                    {
                        progressBar.Maximum = 0;
                        progressBar.Maximum = filesListView.Items.Count;
                        progressBar.Step = 1;
                        progressBar.Value = 0;
                        for (int i = 0; i < filesListView.Items.Count; i++)
                        {
                            Application.DoEvents();
                            progressBar.PerformStep();
                            // Each file gets a fresh rule object. Name and Description both come
                            // from the row's display text, and ApplicationName comes from the
                            // full-path subitem.
                            INetFwRule firewallRule = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID(StringDecoder.bp("")));
                            firewallRule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                            firewallRule.Action = NET_FW_ACTION_.NET_FW_ACTION_BLOCK;
                            firewallRule.Description = filesListView.Items[i].Text;
                            firewallRule.ApplicationName = filesListView.Items[i].SubItems[1].Text;
                            firewallRule.Enabled = true;
                            firewallRule.InterfaceTypes = StringDecoder.bp("BŮɭ");
                            firewallRule.Name = filesListView.Items[i].Text;
                            ((INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID(StringDecoder.bp("")))).Rules.Add(firewallRule);
                        }
                    }
                    // The outbound pass repeats the inbound pass with only Direction changed. It
                    // resets the progress bar again, so the bar shows one pass at a time.
                    if (outboundCheckBox.Checked)
                    {
                        progressBar.Maximum = 0;
                        progressBar.Maximum = filesListView.Items.Count;
                        progressBar.Step = 1;
                        progressBar.Value = 0;
                        for (int i = 0; i < filesListView.Items.Count; i++)
                        {
                            Application.DoEvents();
                            progressBar.PerformStep();
                            INetFwRule firewallRule = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID(StringDecoder.bp("")));
                            firewallRule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT;
                            firewallRule.Action = NET_FW_ACTION_.NET_FW_ACTION_BLOCK;
                            firewallRule.Description = filesListView.Items[i].Text;
                            firewallRule.ApplicationName = filesListView.Items[i].SubItems[1].Text;
                            firewallRule.Enabled = true;
                            firewallRule.InterfaceTypes = StringDecoder.bp("BŮɭ");
                            firewallRule.Name = filesListView.Items[i].Text;
                            ((INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID(StringDecoder.bp("")))).Rules.Add(firewallRule);
                        }
                    }
                    // Shown once after both passes. A failing COM call earlier would throw out of
                    // this handler before reaching this point.
                    MessageBox.Show(StringDecoder.bp(""), StringDecoder.bp(""), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        /// <summary>
        /// Clears every row only on an explicit Yes. No is the default button, so pressing Enter
        /// keeps the list.
        /// </summary>
        private void clearButton_Click(object sender, EventArgs e)
        {
            if (filesListView.Items.Count < 1)
            {
                MessageBox.Show(StringDecoder.bp(""), StringDecoder.bp(""), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                if (MessageBox.Show(StringDecoder.bp(""), StringDecoder.bp(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    filesListView.Items.Clear();
                }
            }
        }

        /// <summary>
        /// Removes just the first selected row, even when several rows are selected.
        /// </summary>
        private void filesListView_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                if (filesListView.SelectedIndices.Count > 0)
                {
                    filesListView.Items.Remove(filesListView.SelectedItems[0]);
                }
            }
        }

        /// <summary>
        /// Turning tooltips off leaves their texts assigned, so unchecking restores them.
        /// </summary>
        private void disableTipsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            toolTip.Active = !disableTipsCheckBox.Checked;
        }

        /// <summary>
        /// Modal, with this form as owner, so the main window is blocked until the dialog closes.
        /// </summary>
        private void noticeButton_Click(object sender, EventArgs e)
        {
            new NoticeDialog().ShowDialog(this);
        }

        /// <summary>
        /// Disposing the container releases the tooltip and context menu registered in it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places every control, seeds the pattern list with two entries, and starts
        /// with both direction boxes checked. It also wires drag, key and click handlers and hooks
        /// Load to ResetToolTips.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ListViewItem listViewItem1 = new ListViewItem(StringDecoder.bp("/ĪɆ͚ф"));
            ListViewItem listViewItem2 = new ListViewItem(StringDecoder.bp("/Īɇ͎э"));
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(MainForm));
            addRulesButton = new Button();
            filesListView = new ListView();
            nameColumn = new ColumnHeader();
            pathColumn = new ColumnHeader();
            patternsListView = new ListView();
            patternColumn = new ColumnHeader();
            patternsContextMenu = new ContextMenuStrip(components);
            addMenuItem = new ToolStripMenuItem();
            removeMenuItem = new ToolStripMenuItem();
            patternTextBox = new TextBox();
            rulesGroupBox = new GroupBox();
            outboundCheckBox = new CheckBox();
            inboundCheckBox = new CheckBox();
            toolTip = new ToolTip(components);
            progressBar = new ProgressBar();
            clearButton = new Button();
            disableTipsCheckBox = new CheckBox();
            noticeButton = new Button();
            patternsContextMenu.SuspendLayout();
            rulesGroupBox.SuspendLayout();
            SuspendLayout();
            addRulesButton.Location = new Point(4, 86);
            addRulesButton.Name = StringDecoder.bp("");
            addRulesButton.Size = new Size(70, 23);
            addRulesButton.TabIndex = 0;
            addRulesButton.Text = StringDecoder.bp("BŦɥ");
            addRulesButton.UseVisualStyleBackColor = true;
            addRulesButton.Click += new EventHandler(addRulesButton_Click);
            filesListView.AllowDrop = true;
            filesListView.Columns.AddRange(new ColumnHeader[] { nameColumn, pathColumn });
            filesListView.FullRowSelect = true;
            filesListView.GridLines = true;
            filesListView.HideSelection = false;
            filesListView.Location = new Point(12, 12);
            filesListView.Name = StringDecoder.bp("");
            filesListView.Size = new Size(835, 323);
            filesListView.TabIndex = 2;
            filesListView.UseCompatibleStateImageBehavior = false;
            filesListView.View = View.Details;
            filesListView.SelectedIndexChanged += new EventHandler(filesListView_SelectedIndexChanged);
            filesListView.DragDrop += new DragEventHandler(filesListView_DragDrop);
            filesListView.DragEnter += new DragEventHandler(filesListView_DragEnter);
            filesListView.KeyUp += new KeyEventHandler(filesListView_KeyUp);
            nameColumn.Text = StringDecoder.bp("");
            nameColumn.Width = 124;
            pathColumn.Text = StringDecoder.bp("");
            pathColumn.Width = 698;
            patternsListView.CheckBoxes = true;
            patternsListView.Columns.AddRange(new ColumnHeader[] { patternColumn });
            patternsListView.ContextMenuStrip = patternsContextMenu;
            patternsListView.FullRowSelect = true;
            patternsListView.GridLines = true;
            listViewItem1.StateImageIndex = 0;
            listViewItem2.StateImageIndex = 0;
            patternsListView.Items.AddRange(new ListViewItem[] { listViewItem1, listViewItem2 });
            patternsListView.LabelEdit = true;
            patternsListView.Location = new Point(853, 38);
            patternsListView.Name = StringDecoder.bp("");
            patternsListView.Size = new Size(80, 147);
            patternsListView.TabIndex = 3;
            patternsListView.UseCompatibleStateImageBehavior = false;
            patternsListView.View = View.Details;
            patternsListView.KeyUp += new KeyEventHandler(patternsListView_KeyUp);
            patternColumn.Text = StringDecoder.bp("");
            patternColumn.Width = 68;
            patternsContextMenu.Items.AddRange(new ToolStripItem[] { addMenuItem, removeMenuItem });
            patternsContextMenu.Name = StringDecoder.bp("");
            patternsContextMenu.Size = new Size(118, 48);
            addMenuItem.Name = StringDecoder.bp("");
            addMenuItem.Size = new Size(117, 22);
            addMenuItem.Text = StringDecoder.bp("BŦɥ");
            addMenuItem.Click += (sender, e) => patternTextBox_KeyUp(sender, new KeyEventArgs(Keys.Return));
            removeMenuItem.Name = StringDecoder.bp("");
            removeMenuItem.Size = new Size(117, 22);
            removeMenuItem.Text = StringDecoder.bp("");
            removeMenuItem.Click += (sender, e) => patternsListView_KeyUp(sender, new KeyEventArgs(Keys.Delete));
            patternTextBox.AcceptsReturn = true;
            patternTextBox.AcceptsTab = true;
            patternTextBox.Location = new Point(853, 12);
            patternTextBox.Name = StringDecoder.bp("");
            patternTextBox.Size = new Size(80, 20);
            patternTextBox.TabIndex = 5;
            patternTextBox.KeyUp += new KeyEventHandler(patternTextBox_KeyUp);
            rulesGroupBox.Controls.Add(outboundCheckBox);
            rulesGroupBox.Controls.Add(inboundCheckBox);
            rulesGroupBox.Controls.Add(clearButton);
            rulesGroupBox.Controls.Add(addRulesButton);
            rulesGroupBox.Location = new Point(853, 191);
            rulesGroupBox.Name = StringDecoder.bp("");
            rulesGroupBox.Size = new Size(80, 144);
            rulesGroupBox.TabIndex = 6;
            rulesGroupBox.TabStop = false;
            rulesGroupBox.Text = StringDecoder.bp("WűɯͧѲ");
            outboundCheckBox.AutoSize = true;
            outboundCheckBox.Checked = true;
            outboundCheckBox.CheckState = CheckState.Checked;
            outboundCheckBox.Location = new Point(6, 52);
            outboundCheckBox.Name = StringDecoder.bp("");
            outboundCheckBox.Size = new Size(73, 17);
            outboundCheckBox.TabIndex = 1;
            outboundCheckBox.Text = StringDecoder.bp("");
            outboundCheckBox.UseVisualStyleBackColor = true;
            inboundCheckBox.AutoSize = true;
            inboundCheckBox.Checked = true;
            inboundCheckBox.CheckState = CheckState.Checked;
            inboundCheckBox.Location = new Point(6, 29);
            inboundCheckBox.Name = StringDecoder.bp("fŬɨ͋ѯ");
            inboundCheckBox.Size = new Size(66, 17);
            inboundCheckBox.TabIndex = 0;
            inboundCheckBox.Text = StringDecoder.bp("");
            inboundCheckBox.UseVisualStyleBackColor = true;
            toolTip.AutoPopDelay = 10000;
            toolTip.InitialDelay = 100;
            toolTip.IsBalloon = true;
            toolTip.OwnerDraw = true;
            toolTip.ReshowDelay = 500;
            toolTip.ShowAlways = true;
            toolTip.ToolTipIcon = ToolTipIcon.Info;
            toolTip.ToolTipTitle = StringDecoder.bp("HŔȱ̈́і");
            progressBar.Location = new Point(12, 341);
            progressBar.Name = StringDecoder.bp("tŁɣͳ");
            progressBar.Size = new Size(835, 10);
            progressBar.TabIndex = 7;
            clearButton.Location = new Point(4, 115);
            clearButton.Name = StringDecoder.bp("");
            clearButton.Size = new Size(70, 23);
            clearButton.TabIndex = 0;
            clearButton.Text = StringDecoder.bp("IťɭͦѴԥوݪࡱॵ");
            clearButton.UseVisualStyleBackColor = true;
            clearButton.Click += new EventHandler(clearButton_Click);
            disableTipsCheckBox.AutoSize = true;
            disableTipsCheckBox.Location = new Point(857, 335);
            disableTipsCheckBox.Name = StringDecoder.bp("");
            disableTipsCheckBox.Size = new Size(64, 17);
            disableTipsCheckBox.TabIndex = 8;
            disableTipsCheckBox.Text = StringDecoder.bp("");
            disableTipsCheckBox.UseVisualStyleBackColor = true;
            disableTipsCheckBox.CheckedChanged += new EventHandler(disableTipsCheckBox_CheckedChanged);
            noticeButton.Location = new Point(928, 336);
            noticeButton.Name = StringDecoder.bp("");
            noticeButton.Size = new Size(17, 20);
            noticeButton.TabIndex = 9;
            noticeButton.Text = StringDecoder.bp(">");
            noticeButton.UseVisualStyleBackColor = true;
            noticeButton.Click += new EventHandler(noticeButton_Click);
            AllowDrop = true;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(945, 355);
            Controls.Add(noticeButton);
            Controls.Add(disableTipsCheckBox);
            Controls.Add(progressBar);
            Controls.Add(rulesGroupBox);
            Controls.Add(patternTextBox);
            Controls.Add(patternsListView);
            Controls.Add(filesListView);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Icon = (Icon)componentResourceManager.GetObject(StringDecoder.bp(""));
            MaximizeBox = false;
            Name = StringDecoder.bp("Cūɱͯа");
            StartPosition = FormStartPosition.CenterScreen;
            Text = StringDecoder.bp("");
            Load += new EventHandler(ResetToolTips);
            patternsContextMenu.ResumeLayout(false);
            rulesGroupBox.ResumeLayout(false);
            rulesGroupBox.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
