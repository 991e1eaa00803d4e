using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using XmlIOsystem;

namespace BarsCalculator
{
	public class MainForm : Form
	{
		Button ExecutePreprocessor;
		InputDataForm IDF = null;
		
		private System.ComponentModel.IContainer components = null;
		
		public MainForm()
		{
			InitializeComponent();
			
		}
		
		
		void ExecutePreprocessor_Click(object sender, EventArgs e)
		{
			
			// A closed form is disposed, so a fresh one is created; otherwise the single existing
			// instance is reused.
			if (IDF == null || IDF.IsDisposed)
			{
				IDF = new InputDataForm(this);
			}
			// A minimized form is still Visible, so it is restored before focusing; calling Show
			// on a visible form would not bring it back.
			if (IDF.Visible)
			{
				if (IDF.WindowState == FormWindowState.Minimized)
				{
					IDF.WindowState = FormWindowState.Normal;
				}
				
				IDF.Focus();
			}
			else IDF.Show();
				
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this.ExecutePreprocessor = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// ExecutePreprocessor
			// 
			this.ExecutePreprocessor.Location = new System.Drawing.Point(2, 3);
			this.ExecutePreprocessor.Name = "ExecutePreprocessor";
			this.ExecutePreprocessor.Size = new System.Drawing.Size(219, 23);
			this.ExecutePreprocessor.TabIndex = 0;
			this.ExecutePreprocessor.Text = "Ввод исходных данных";
			this.ExecutePreprocessor.UseVisualStyleBackColor = true;
			this.ExecutePreprocessor.Click += new System.EventHandler(this.ExecutePreprocessor_Click);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Controls.Add(this.ExecutePreprocessor);
			this.Name = "MainForm";
			this.Text = "Выбор действий";
			this.ResumeLayout(false);

		}
	}
}
