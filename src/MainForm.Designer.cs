namespace ueboot_win
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label_state = new System.Windows.Forms.Label();
            this.tb_fw_filepath = new System.Windows.Forms.TextBox();
            this.btn_sel_fw_file = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.lb_fw_result = new System.Windows.Forms.Label();
            this.tb_result = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btn_start_flash = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.lb_txed_bytes = new System.Windows.Forms.Label();
            this.btn_about = new System.Windows.Forms.Button();
            this.btn_ins_drv_old = new System.Windows.Forms.Button();
            this.btn_ins_drv_win7 = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.cb_debug = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // label_state
            // 
            this.label_state.AutoSize = true;
            this.label_state.Location = new System.Drawing.Point(-1, 696);
            this.label_state.Name = "label_state";
            this.label_state.Size = new System.Drawing.Size(116, 20);
            this.label_state.TabIndex = 1;
            this.label_state.Text = "Not Connected";
            // 
            // tb_fw_filepath
            // 
            this.tb_fw_filepath.Location = new System.Drawing.Point(12, 40);
            this.tb_fw_filepath.Name = "tb_fw_filepath";
            this.tb_fw_filepath.Size = new System.Drawing.Size(550, 26);
            this.tb_fw_filepath.TabIndex = 3;
            // 
            // btn_sel_fw_file
            // 
            this.btn_sel_fw_file.Location = new System.Drawing.Point(582, 40);
            this.btn_sel_fw_file.Name = "btn_sel_fw_file";
            this.btn_sel_fw_file.Size = new System.Drawing.Size(52, 34);
            this.btn_sel_fw_file.TabIndex = 4;
            this.btn_sel_fw_file.Text = "...";
            this.btn_sel_fw_file.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btn_sel_fw_file.UseVisualStyleBackColor = true;
            this.btn_sel_fw_file.Click += new System.EventHandler(this.btn_sel_fw_file_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(103, 20);
            this.label1.TabIndex = 5;
            this.label1.Text = "Firmware File";
            // 
            // lb_fw_result
            // 
            this.lb_fw_result.AutoSize = true;
            this.lb_fw_result.Location = new System.Drawing.Point(27, 74);
            this.lb_fw_result.Name = "lb_fw_result";
            this.lb_fw_result.Size = new System.Drawing.Size(0, 20);
            this.lb_fw_result.TabIndex = 6;
            // 
            // tb_result
            // 
            this.tb_result.Location = new System.Drawing.Point(16, 171);
            this.tb_result.Multiline = true;
            this.tb_result.Name = "tb_result";
            this.tb_result.ReadOnly = true;
            this.tb_result.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tb_result.Size = new System.Drawing.Size(601, 513);
            this.tb_result.TabIndex = 7;
            this.tb_result.TextChanged += new System.EventHandler(this.tb_result_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 148);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(55, 20);
            this.label2.TabIndex = 8;
            this.label2.Text = "Result";
            // 
            // btn_start_flash
            // 
            this.btn_start_flash.Enabled = false;
            this.btn_start_flash.Location = new System.Drawing.Point(712, 40);
            this.btn_start_flash.Name = "btn_start_flash";
            this.btn_start_flash.Size = new System.Drawing.Size(134, 88);
            this.btn_start_flash.TabIndex = 9;
            this.btn_start_flash.Text = "Start Flash";
            this.btn_start_flash.UseVisualStyleBackColor = true;
            this.btn_start_flash.Click += new System.EventHandler(this.btn_start_flash_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Enabled = false;
            this.progressBar1.Location = new System.Drawing.Point(185, 696);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(830, 23);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar1.TabIndex = 10;
            // 
            // lb_txed_bytes
            // 
            this.lb_txed_bytes.AutoSize = true;
            this.lb_txed_bytes.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lb_txed_bytes.Location = new System.Drawing.Point(757, 656);
            this.lb_txed_bytes.Name = "lb_txed_bytes";
            this.lb_txed_bytes.Size = new System.Drawing.Size(0, 20);
            this.lb_txed_bytes.TabIndex = 11;
            this.lb_txed_bytes.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // btn_about
            // 
            this.btn_about.Location = new System.Drawing.Point(905, 619);
            this.btn_about.Name = "btn_about";
            this.btn_about.Size = new System.Drawing.Size(110, 35);
            this.btn_about.TabIndex = 12;
            this.btn_about.Text = "About";
            this.btn_about.UseVisualStyleBackColor = true;
            this.btn_about.Click += new System.EventHandler(this.btn_about_Click);
            // 
            // btn_ins_drv_old
            // 
            this.btn_ins_drv_old.Location = new System.Drawing.Point(712, 393);
            this.btn_ins_drv_old.Name = "btn_ins_drv_old";
            this.btn_ins_drv_old.Size = new System.Drawing.Size(215, 67);
            this.btn_ins_drv_old.TabIndex = 13;
            this.btn_ins_drv_old.Text = "Install Driver for old bootloader";
            this.btn_ins_drv_old.UseVisualStyleBackColor = true;
            this.btn_ins_drv_old.Click += new System.EventHandler(this.btn_ins_drv_old_Click);
            // 
            // btn_ins_drv_win7
            // 
            this.btn_ins_drv_win7.Location = new System.Drawing.Point(712, 466);
            this.btn_ins_drv_win7.Name = "btn_ins_drv_win7";
            this.btn_ins_drv_win7.Size = new System.Drawing.Size(215, 81);
            this.btn_ins_drv_win7.TabIndex = 14;
            this.btn_ins_drv_win7.Text = "Install Driver for new bootloader in Windows 7";
            this.btn_ins_drv_win7.UseVisualStyleBackColor = true;
            this.btn_ins_drv_win7.Click += new System.EventHandler(this.btn_ins_drv_win7_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(623, 656);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(134, 20);
            this.label3.TabIndex = 15;
            this.label3.Text = "Transfered Bytes:";
            // 
            // cb_debug
            // 
            this.cb_debug.AutoSize = true;
            this.cb_debug.Location = new System.Drawing.Point(888, 13);
            this.cb_debug.Name = "cb_debug";
            this.cb_debug.Size = new System.Drawing.Size(127, 24);
            this.cb_debug.TabIndex = 16;
            this.cb_debug.Text = "Debug Mode";
            this.cb_debug.UseVisualStyleBackColor = true;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1027, 725);
            this.Controls.Add(this.cb_debug);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btn_ins_drv_win7);
            this.Controls.Add(this.btn_ins_drv_old);
            this.Controls.Add(this.btn_about);
            this.Controls.Add(this.lb_txed_bytes);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.btn_start_flash);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tb_result);
            this.Controls.Add(this.lb_fw_result);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btn_sel_fw_file);
            this.Controls.Add(this.tb_fw_filepath);
            this.Controls.Add(this.label_state);
            this.Name = "MainForm";
            this.Text = "Firmware Updater";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public System.Windows.Forms.Label label_state;
        private System.Windows.Forms.TextBox tb_fw_filepath;
        private System.Windows.Forms.Button btn_sel_fw_file;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lb_fw_result;
        private System.Windows.Forms.TextBox tb_result;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btn_start_flash;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label lb_txed_bytes;
        private System.Windows.Forms.Button btn_about;
        private System.Windows.Forms.Button btn_ins_drv_old;
        private System.Windows.Forms.Button btn_ins_drv_win7;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox cb_debug;
    }
}
