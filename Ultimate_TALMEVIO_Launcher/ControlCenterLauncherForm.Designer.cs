namespace Ultimate_TALMEVIO_Launcher
{
    partial class ControlCenterLauncherForm
    {
        /// <summary>
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur Windows Form

        /// <summary>
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelMessage = new System.Windows.Forms.Label();
            this.backgroundWorkerUpdater = new System.ComponentModel.BackgroundWorker();
            this.progressBarDL = new System.Windows.Forms.ProgressBar();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelMessage
            // 
            this.labelMessage.AutoSize = true;
            this.labelMessage.Location = new System.Drawing.Point(25, 28);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(0, 13);
            this.labelMessage.TabIndex = 0;
            // 
            // backgroundWorkerUpdater
            // 
            this.backgroundWorkerUpdater.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerUpdater_DoWork);
            this.backgroundWorkerUpdater.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorkerUpdater_ProgressChanged);
            // 
            // progressBarDL
            // 
            this.progressBarDL.BackColor = System.Drawing.Color.Aqua;
            this.progressBarDL.ForeColor = System.Drawing.Color.DarkOrange;
            this.progressBarDL.Location = new System.Drawing.Point(35, 333);
            this.progressBarDL.MarqueeAnimationSpeed = 5;
            this.progressBarDL.Maximum = 1000;
            this.progressBarDL.Name = "progressBarDL";
            this.progressBarDL.Size = new System.Drawing.Size(693, 37);
            this.progressBarDL.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBarDL.TabIndex = 1;
            this.progressBarDL.UseWaitCursor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.Color.Transparent;
            this.groupBox1.Controls.Add(this.labelMessage);
            this.groupBox1.ForeColor = System.Drawing.Color.White;
            this.groupBox1.Location = new System.Drawing.Point(35, 75);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(693, 243);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Ultimate TALMEVIO Control Center Updater";
            // 
            // ControlCenterLauncherForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::Ultimate_TALMEVIO_Launcher.Properties.Resources.ELDEVEX_GUI_7_18;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(763, 382);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.progressBarDL);
            this.DoubleBuffered = true;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(779, 421);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(779, 421);
            this.Name = "ControlCenterLauncherForm";
            this.Text = "Ultimate TALMEVIO Control Center Launcher";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label labelMessage;
        private System.ComponentModel.BackgroundWorker backgroundWorkerUpdater;
        private System.Windows.Forms.ProgressBar progressBarDL;
        private System.Windows.Forms.GroupBox groupBox1;
    }
}
