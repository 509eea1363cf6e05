namespace W10
{
    partial class dlgUpdate
    {
        /// <summary>
        /// Wymagana zmienna projektanta.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Wyczyść wszystkie używane zasoby.
        /// </summary>
        /// <param name="disposing">prawda, jeżeli zarządzane zasoby powinny zostać zlikwidowane; Fałsz w przeciwnym wypadku.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Kod generowany przez Projektanta formularzy systemu Windows

        /// <summary>
        /// Metoda wymagana do obsługi projektanta — nie należy modyfikować
        /// jej zawartości w edytorze kodu.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(dlgUpdate));
            this.labProgram = new System.Windows.Forms.Label();
            this.labProgres = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.butAnuluj = new System.Windows.Forms.Button();
            this.labAppWersja = new System.Windows.Forms.Label();
            this.txtprogram = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // labProgram
            // 
            this.labProgram.AutoSize = true;
            this.labProgram.Location = new System.Drawing.Point(16, 33);
            this.labProgram.Name = "labProgram";
            this.labProgram.Size = new System.Drawing.Size(116, 13);
            this.labProgram.TabIndex = 0;
            this.labProgram.Text = "Aktualizowany program";
            // 
            // labProgres
            // 
            this.labProgres.AutoSize = true;
            this.labProgres.Location = new System.Drawing.Point(16, 76);
            this.labProgres.Name = "labProgres";
            this.labProgres.Size = new System.Drawing.Size(125, 13);
            this.labProgres.TabIndex = 2;
            this.labProgres.Text = "Inicjowanie połączenia...";
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(19, 92);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(335, 21);
            this.progressBar.TabIndex = 9;
            // 
            // butAnuluj
            // 
            this.butAnuluj.Location = new System.Drawing.Point(279, 28);
            this.butAnuluj.Name = "butAnuluj";
            this.butAnuluj.Size = new System.Drawing.Size(75, 23);
            this.butAnuluj.TabIndex = 8;
            this.butAnuluj.Text = "Anuluj";
            this.butAnuluj.UseVisualStyleBackColor = true;
            this.butAnuluj.Click += new System.EventHandler(this.butAnuluj_Click);
            // 
            // labAppWersja
            // 
            this.labAppWersja.AutoSize = true;
            this.labAppWersja.Enabled = false;
            this.labAppWersja.Location = new System.Drawing.Point(16, 126);
            this.labAppWersja.Name = "labAppWersja";
            this.labAppWersja.Size = new System.Drawing.Size(31, 13);
            this.labAppWersja.TabIndex = 11;
            this.labAppWersja.Text = "        ";
            // 
            // txtprogram
            // 
            this.txtprogram.Location = new System.Drawing.Point(138, 30);
            this.txtprogram.Name = "txtprogram";
            this.txtprogram.ReadOnly = true;
            this.txtprogram.Size = new System.Drawing.Size(135, 20);
            this.txtprogram.TabIndex = 12;
            // 
            // dlgUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(375, 142);
            this.Controls.Add(this.txtprogram);
            this.Controls.Add(this.labAppWersja);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.butAnuluj);
            this.Controls.Add(this.labProgres);
            this.Controls.Add(this.labProgram);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgUpdate";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "W10 Desktop - aktualizator oprogramowania";
            this.Load += new System.EventHandler(this.dlgUpdate_Load);
            this.Shown += new System.EventHandler(this.dlgUpdate_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Label labProgram;
        private System.Windows.Forms.Label labProgres;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Button butAnuluj;
        private System.Windows.Forms.Label labAppWersja;
        private System.Windows.Forms.TextBox txtprogram;
    }
}
