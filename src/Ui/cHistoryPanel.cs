/*
 * Timeline tool panel that hosts a cHistoryControl inside a cToolPanel with Add Version and Play
 * buttons. It replays a HistoryManager by setting one level per timer tick. SetTimeline attaches
 * the manager and enables both buttons only when the manager is non-null. Play saves CurrentLevel,
 * then the ticks step CurrentLevel from 0 up to LevelCount - 1, optionally pausing at commented
 * levels, and the saved level is restored when the replay ends or is stopped. The panel registers
 * itself as an application-wide message filter so Esc can stop a replay.
 */
namespace App.Ui
{
    using OloLocalize;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    internal class cHistoryPanel : UserControl, IMessageFilter
    {
        private cHistoryControl historyControl;
        private HistoryManager timeline;
        /// <summary>
        /// Next level the timer will show; Play resets it to 0.
        /// </summary>
        private int replayIndex;
        /// <summary>
        /// CurrentLevel from before the replay, written back on every way a replay can end.
        /// </summary>
        private int savedLevel;
        private Timer replayTimer;
        public cToolPanel fToolPanel;
        private ActionButton AddVersion_button;
        private ActionButton Play_button;
        private Panel History_Panel;
        private IContainer components;

        /// <summary>
        /// Raised when a replay starts as well as when it ends; listeners read IsReplaying to tell
        /// which.
        /// </summary>
        public event EventHandler ReplayFinished;

        public bool IsReplaying { get; set; }

        public cHistoryPanel()
        {
            bool constructed = false;
            try
            {
                // InitializeComponent must run first because Localize writes into the controls it
                // creates.
                this.InitializeComponent();
                this.Localize();
                this.historyControl = new cHistoryControl();
                base.SuspendLayout();
                this.historyControl.SuspendLayout();
                this.historyControl.Dock = DockStyle.Fill;
                this.historyControl.Location = new Point(0, 0);
                // Docked to fill History_Panel, which is anchored on all sides, so the history
                // view follows the panel's size.
                this.History_Panel.Controls.Add(this.historyControl);
                this.historyControl.ResumeLayout();
                base.ResumeLayout();
                this.historyControl.SizeChanged += new EventHandler(this.HistoryControl_SizeChanged);
                this.IsReplaying = false;
                // The Application keeps this panel in its filter list until Dispose removes it.
                Application.AddMessageFilter(this);
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        private void DisposeComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.replayTimer = new Timer(this.components);
            this.fToolPanel = new cToolPanel();
            this.History_Panel = new Panel();
            this.AddVersion_button = new ActionButton();
            this.Play_button = new ActionButton();
            this.fToolPanel.GetContent().SuspendLayout();
            this.fToolPanel.SuspendLayout();
            base.SuspendLayout();
            this.replayTimer.Tick += new EventHandler(this.ReplayTimer_Tick);
            this.fToolPanel.Dock = DockStyle.Fill;
            this.fToolPanel.SetCollapsed(false);
            this.fToolPanel.GetContent().SetBottomPadding(0x10);
            this.fToolPanel.GetContent().Controls.Add(this.History_Panel);
            this.fToolPanel.GetContent().Controls.Add(this.AddVersion_button);
            this.fToolPanel.GetContent().Controls.Add(this.Play_button);
            this.fToolPanel.GetContent().Font = new Font("Segoe UI", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.fToolPanel.GetContent().SetLeftPadding(0x10);
            this.fToolPanel.GetContent().Margin = new Padding(0);
            this.fToolPanel.GetContent().Name = "fPanel1";
            this.fToolPanel.GetContent().SetRightPadding(0x10);
            this.fToolPanel.GetContent().TabIndex = 1;
            this.fToolPanel.GetContent().SetTopPadding(0x10);
            this.fToolPanel.SetTitle("Timeline");
            this.fToolPanel.SetShowImage(false);
            this.fToolPanel.SetExpandedImage(null);
            this.fToolPanel.SetCollapsedImage(null);
            this.fToolPanel.Location = new Point(0, 0);
            this.fToolPanel.Margin = new Padding(0);
            this.fToolPanel.Name = "fToolPanel";
            this.fToolPanel.SetExpandedSize(new Size(200, 110));
            this.fToolPanel.TabIndex = 3;
            this.fToolPanel.Text = "cToolPanel21";
            this.History_Panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.History_Panel.BackColor = Color.Transparent;
            this.History_Panel.Location = new Point(0, 0);
            this.History_Panel.Name = "History_Panel";
            this.History_Panel.Size = new Size(200, 0x21);
            this.History_Panel.TabIndex = 12;
            this.AddVersion_button.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.AddVersion_button.AutoSize = true;
            this.AddVersion_button.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.AddVersion_button.Enabled = false;
            this.AddVersion_button.Location = new Point(3, 0x2e);
            this.AddVersion_button.Name = "AddVersion_button";
            this.AddVersion_button.Size = new Size(0x51, 0x19);
            this.AddVersion_button.TabIndex = 11;
            this.AddVersion_button.Text = "Add Version";
            this.AddVersion_button.UseVisualStyleBackColor = true;
            this.AddVersion_button.Click += new EventHandler(this.AddVersion_button_Click);
            this.Play_button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.Play_button.AutoSize = true;
            this.Play_button.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Play_button.Enabled = false;
            this.Play_button.Location = new Point(0x9b, 0x2e);
            this.Play_button.Name = "Play_button";
            this.Play_button.Size = new Size(0x2a, 0x19);
            this.Play_button.TabIndex = 10;
            this.Play_button.Text = "Play!";
            this.Play_button.UseVisualStyleBackColor = true;
            this.Play_button.Click += new EventHandler(this.Play_button_Click);
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(0x35, 0x35, 0x35);
            this.Controls.Add(this.fToolPanel);
            this.Name = "cHistoryPanel";
            this.Size = new Size(200, 110);
            this.fToolPanel.GetContent().ResumeLayout(false);
            this.fToolPanel.GetContent().PerformLayout();
            this.fToolPanel.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Passing null also detaches the history control and disables both buttons, so neither
        /// click handler can act without a manager.
        /// </summary>
        public void SetTimeline(HistoryManager historyManager)
        {
            this.timeline = historyManager;
            this.historyControl.SetHistory(historyManager);
            if (this.timeline != null)
            {
                this.Play_button.Enabled = true;
                this.AddVersion_button.Enabled = true;
            }
            else
            {
                this.Play_button.Enabled = false;
                this.AddVersion_button.Enabled = false;
            }
        }

        private void HistoryControl_SizeChanged(object sender, EventArgs e)
        {
        }

        private void AddVersion_button_Click(object sender, EventArgs e)
        {
            HistoryManager manager = this.timeline;
            if (manager != null)
            {
                manager.InsertVersionAtCurrent();
            }
        }

        private void Play_button_Click(object sender, EventArgs e)
        {
            HistoryManager manager = this.timeline;
            // The IsReplaying check stops a second Play from overwriting savedLevel with a level
            // shown during the replay.
            if ((manager != null) && !this.IsReplaying)
            {
                this.replayIndex = 0;
                this.savedLevel = manager.CurrentLevel;
                string heading = Translations.@_("Replay timeline:");
                // The notice is modal, so the timer starts only after the user dismisses it.
                MessageDialog.ShowInformation(Translations.@_("Press 'esc' key to stop."), heading);
                this.IsReplaying = true;
                // Raised with IsReplaying already true, so listeners see the start of the replay.
                this.RaiseReplayFinished();
                this.replayTimer.Start();
            }
        }

        /// <summary>
        /// Each tick shows replayIndex and then advances it. With LevelCount 3, the ticks show
        /// levels 0, 1 and 2. After the third tick the index is 3 and equals LevelCount, so the
        /// timer stops and savedLevel is restored.
        /// </summary>
        private void ReplayTimer_Tick(object sender, EventArgs e)
        {
            HistoryManager manager = this.timeline;
            if (manager != null)
            {
                if (manager.StopOnComment && (this.timeline.GetLevelComment(this.replayIndex) != ""))
                {
                    // The timer is stopped before the modal comment box opens, so no ticks fire
                    // while it is shown.
                    this.replayTimer.Stop();
                    this.timeline.CurrentLevel = this.replayIndex;
                    int pressedButton = ApplicationBase.ShowIconMessageWithExtra(null, Translations.@_("Timeline comment:"), this.timeline.GetLevelComment(this.replayIndex), Translations._p("Dialog button", "OK"), Translations._p("Dialog button", "Cancel"), 0, 1);
                    this.replayIndex++;
                    // The replay goes on only while levels remain and the returned button is not
                    // 1; otherwise it ends exactly as a normal finish does.
                    if ((this.replayIndex != this.timeline.LevelCount) && (pressedButton != 1))
                    {
                        this.replayTimer.Start();
                    }
                    else
                    {
                        this.timeline.CurrentLevel = this.savedLevel;
                        this.IsReplaying = false;
                        this.RaiseReplayFinished();
                    }
                }
                else
                {
                    this.timeline.CurrentLevel = this.replayIndex;
                    this.replayIndex++;
                    if (this.replayIndex == this.timeline.LevelCount)
                    {
                        this.replayTimer.Stop();
                        this.timeline.CurrentLevel = this.savedLevel;
                        this.IsReplaying = false;
                        this.RaiseReplayFinished();
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless a replay is running, so it is harmless to call at any time.
        /// </summary>
        public void StopReplay()
        {
            if (this.IsReplaying)
            {
                this.replayTimer.Stop();
                this.timeline.CurrentLevel = this.savedLevel;
                this.IsReplaying = false;
                this.RaiseReplayFinished();
            }
        }

        /// <summary>
        /// The form is disabled while the replay runs, so no window of it gets the Esc key; it is
        /// taken here, before any window. Esc in a comment stop goes to its dialog instead.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            // 0x100 is the Windows key-down message. This only acts while the timer runs, and
            // returning true consumes the Esc so no window receives it.
            if (this.replayTimer.Enabled && (m.Msg == 0x100) && (((Keys)(int)m.WParam) == Keys.Escape))
            {
                this.StopReplay();
                return true;
            }
            return false;
        }

        protected void OnReplayFinished(object sender, EventArgs e)
        {
            if (this.ReplayFinished != null)
            {
                this.ReplayFinished(sender, e);
            }
        }

        protected void RaiseReplayFinished()
        {
            this.OnReplayFinished(this, new EventArgs());
        }

        private void Localize()
        {
            this.fToolPanel.SetTitle(Translations.@_("Timeline"));
            this.AddVersion_button.Text = Translations.@_("Add Version");
            this.Play_button.Text = Translations.@_("Play!");
        }

        /// <summary>
        /// The filter is removed inside the try, so base disposal still runs if disposing the
        /// components throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    Application.RemoveMessageFilter(this);
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
