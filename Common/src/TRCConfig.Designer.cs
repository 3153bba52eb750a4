namespace Common
{
    partial class TRCConfig
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 设计器支持所需的方法
        /// </summary>
        private void InitializeComponent()
        {
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txtRotatingSpeed01 = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtTemperatureRiseTime01 = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtRotatingSpeed02 = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtTemperatureRiseTime02 = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txtIntervals = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txtConversionFactor = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.txtOutputGain = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.txtRotateSpeedChangeRange = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.txtTemperatureTolerance = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.txtMaxRotatingSpeed = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(349, 274);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.TabStop = false;
            this.btnCancel.Text = "关闭(&C)";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(268, 274);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 9;
            this.btnSave.TabStop = false;
            this.btnSave.Text = "保存(&S)";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(21, 31);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(83, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "密炼机转速1：";
            // 
            // txtRotatingSpeed01
            // 
            this.txtRotatingSpeed01.Location = new System.Drawing.Point(110, 27);
            this.txtRotatingSpeed01.Name = "txtRotatingSpeed01";
            this.txtRotatingSpeed01.Size = new System.Drawing.Size(100, 21);
            this.txtRotatingSpeed01.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(227, 31);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(95, 12);
            this.label2.TabIndex = 0;
            this.label2.Text = "转速1温升时间：";
            // 
            // txtTemperatureRiseTime01
            // 
            this.txtTemperatureRiseTime01.Location = new System.Drawing.Point(324, 27);
            this.txtTemperatureRiseTime01.Name = "txtTemperatureRiseTime01";
            this.txtTemperatureRiseTime01.Size = new System.Drawing.Size(100, 21);
            this.txtTemperatureRiseTime01.TabIndex = 2;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(21, 86);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(83, 12);
            this.label3.TabIndex = 0;
            this.label3.Text = "密炼机转速2：";
            // 
            // txtRotatingSpeed02
            // 
            this.txtRotatingSpeed02.Location = new System.Drawing.Point(110, 82);
            this.txtRotatingSpeed02.Name = "txtRotatingSpeed02";
            this.txtRotatingSpeed02.Size = new System.Drawing.Size(100, 21);
            this.txtRotatingSpeed02.TabIndex = 3;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(227, 86);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(95, 12);
            this.label4.TabIndex = 0;
            this.label4.Text = "转速2温升时间：";
            // 
            // txtTemperatureRiseTime02
            // 
            this.txtTemperatureRiseTime02.Location = new System.Drawing.Point(324, 82);
            this.txtTemperatureRiseTime02.Name = "txtTemperatureRiseTime02";
            this.txtTemperatureRiseTime02.Size = new System.Drawing.Size(100, 21);
            this.txtTemperatureRiseTime02.TabIndex = 4;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(15, 141);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(89, 12);
            this.label5.TabIndex = 0;
            this.label5.Text = "取样间隔时间：";
            // 
            // txtIntervals
            // 
            this.txtIntervals.Location = new System.Drawing.Point(110, 137);
            this.txtIntervals.Name = "txtIntervals";
            this.txtIntervals.Size = new System.Drawing.Size(100, 21);
            this.txtIntervals.TabIndex = 5;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(39, 196);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(65, 12);
            this.label6.TabIndex = 0;
            this.label6.Text = "转换系数：";
            // 
            // txtConversionFactor
            // 
            this.txtConversionFactor.Location = new System.Drawing.Point(110, 192);
            this.txtConversionFactor.Name = "txtConversionFactor";
            this.txtConversionFactor.Size = new System.Drawing.Size(100, 21);
            this.txtConversionFactor.TabIndex = 7;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(257, 196);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(65, 12);
            this.label7.TabIndex = 0;
            this.label7.Text = "输出增益：";
            // 
            // txtOutputGain
            // 
            this.txtOutputGain.Location = new System.Drawing.Point(324, 192);
            this.txtOutputGain.Name = "txtOutputGain";
            this.txtOutputGain.Size = new System.Drawing.Size(100, 21);
            this.txtOutputGain.TabIndex = 8;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(233, 141);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(89, 12);
            this.label8.TabIndex = 0;
            this.label8.Text = "转速增量范围：";
            // 
            // txtRotateSpeedChangeRange
            // 
            this.txtRotateSpeedChangeRange.Location = new System.Drawing.Point(324, 137);
            this.txtRotateSpeedChangeRange.Name = "txtRotateSpeedChangeRange";
            this.txtRotateSpeedChangeRange.Size = new System.Drawing.Size(100, 21);
            this.txtRotateSpeedChangeRange.TabIndex = 6;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(39, 241);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(65, 12);
            this.label9.TabIndex = 0;
            this.label9.Text = "温度允差：";
            // 
            // txtTemperatureTolerance
            // 
            this.txtTemperatureTolerance.Location = new System.Drawing.Point(106, 237);
            this.txtTemperatureTolerance.Name = "txtTemperatureTolerance";
            this.txtTemperatureTolerance.Size = new System.Drawing.Size(100, 21);
            this.txtTemperatureTolerance.TabIndex = 8;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(257, 245);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(65, 12);
            this.label10.TabIndex = 0;
            this.label10.Text = "最大转速：";
            // 
            // txtMaxRotatingSpeed
            // 
            this.txtMaxRotatingSpeed.Location = new System.Drawing.Point(324, 241);
            this.txtMaxRotatingSpeed.Name = "txtMaxRotatingSpeed";
            this.txtMaxRotatingSpeed.Size = new System.Drawing.Size(100, 21);
            this.txtMaxRotatingSpeed.TabIndex = 8;
            // 
            // TRCConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(470, 307);
            this.Controls.Add(this.txtRotateSpeedChangeRange);
            this.Controls.Add(this.txtMaxRotatingSpeed);
            this.Controls.Add(this.txtTemperatureTolerance);
            this.Controls.Add(this.txtOutputGain);
            this.Controls.Add(this.txtConversionFactor);
            this.Controls.Add(this.txtIntervals);
            this.Controls.Add(this.txtRotatingSpeed02);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.txtTemperatureRiseTime02);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtTemperatureRiseTime01);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtRotatingSpeed01);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSave);
            this.MinimizeBox = false;
            this.Name = "TRCConfig";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TRCConfig";
            this.Load += new System.EventHandler(this.TRCConfig_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtRotatingSpeed01;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtTemperatureRiseTime01;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtRotatingSpeed02;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtTemperatureRiseTime02;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtIntervals;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txtConversionFactor;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txtOutputGain;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox txtRotateSpeedChangeRange;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox txtTemperatureTolerance;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox txtMaxRotatingSpeed;
    }
}
