/*
 * Shows a fixed-size modal notice with a label and one button that both accepts and cancels,
 * closing with OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Notices
{
    public class NoticeDialog : Form
    {
        private Label noticeLabel;
        private Button okButton;

        public NoticeDialog()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            noticeLabel = new Label();
            okButton = new Button();
            SuspendLayout();
            noticeLabel.Location = new Point(12, 9);
            noticeLabel.Name = StringDecoder.bp("");
            noticeLabel.Size = new Size(260, 80);
            noticeLabel.TabIndex = 0;
            noticeLabel.Text = StringDecoder.bp("");
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(197, 96);
            okButton.Name = StringDecoder.bp("");
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 1;
            okButton.Text = StringDecoder.bp("");
            okButton.UseVisualStyleBackColor = true;
            AcceptButton = okButton;
            CancelButton = okButton;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(284, 131);
            Controls.Add(okButton);
            Controls.Add(noticeLabel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = StringDecoder.bp("");
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = StringDecoder.bp("");
            ResumeLayout(false);
        }
    }
}
