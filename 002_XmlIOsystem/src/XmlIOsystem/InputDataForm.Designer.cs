namespace XmlIOsystem
{
    #region Using
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.CodeDom.Compiler;
    using XmlReaderToDGV;

    #endregion

    #region Main Form
    // <summary>
    // Класс формы ввода данных
    // </summary>
    public partial class InputDataForm
    {
        #region Methods

        private System.ComponentModel.IContainer components = null;

        // <summary>
        // <paramref name="disposing">
        // true if managed resources should be disposed; otherwise, false.
        // </paramref>
        // </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // <summary>
        // Метод инициализации компонент формы ввода данных
        // </summary>
        private void InitializeComponent()
        {
            this.MainMenu = new System.Windows.Forms.MenuStrip();
            this.файлToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.сохранитьToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.загрузитьToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.выходToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.EditTabs = new System.Windows.Forms.TabControl();
            this.NodesPage = new System.Windows.Forms.TabPage();
            this.NodesDGV = new System.Windows.Forms.DataGridView();
            this.BarPage = new System.Windows.Forms.TabPage();
            this.BarsDGV = new System.Windows.Forms.DataGridView();
            this.AreasPage = new System.Windows.Forms.TabPage();
            this.AreasDGV = new System.Windows.Forms.DataGridView();
            this.MaterialsPage = new System.Windows.Forms.TabPage();
            this.MaterialsDGV = new System.Windows.Forms.DataGridView();
            this.PGPage = new System.Windows.Forms.TabPage();
            this.PGDGV = new System.Windows.Forms.DataGridView();
            this.FuncPage = new System.Windows.Forms.TabPage();
            this.FuncDGV = new System.Windows.Forms.DataGridView();
            this.рассчитатьToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MainMenu.SuspendLayout();
            this.EditTabs.SuspendLayout();
            this.NodesPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.NodesDGV)).BeginInit();
            this.BarPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.BarsDGV)).BeginInit();
            this.AreasPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.AreasDGV)).BeginInit();
            this.MaterialsPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.MaterialsDGV)).BeginInit();
            this.PGPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PGDGV)).BeginInit();
            this.FuncPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.FuncDGV)).BeginInit();
            this.SuspendLayout();
            // 
            // MainMenu
            // 
            this.MainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.файлToolStripMenuItem,
            this.рассчитатьToolStripMenuItem});
            this.MainMenu.Location = new System.Drawing.Point(0, 0);
            this.MainMenu.Name = "MainMenu";
            this.MainMenu.Size = new System.Drawing.Size(1101, 24);
            this.MainMenu.TabIndex = 0;
            this.MainMenu.Text = "menuStrip1";
            // 
            // файлToolStripMenuItem
            // 
            this.файлToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.сохранитьToolStripMenuItem,
            this.загрузитьToolStripMenuItem,
            this.выходToolStripMenuItem});
            this.файлToolStripMenuItem.Name = "файлToolStripMenuItem";
            this.файлToolStripMenuItem.Size = new System.Drawing.Size(45, 20);
            this.файлToolStripMenuItem.Text = "Файл";
            // 
            // сохранитьToolStripMenuItem
            // 
            this.сохранитьToolStripMenuItem.Name = "сохранитьToolStripMenuItem";
            this.сохранитьToolStripMenuItem.Size = new System.Drawing.Size(129, 22);
            this.сохранитьToolStripMenuItem.Text = "Сохранить";
            this.сохранитьToolStripMenuItem.Click += new System.EventHandler(this.сохранитьToolStripMenuItem_Click);
            // 
            // загрузитьToolStripMenuItem
            // 
            this.загрузитьToolStripMenuItem.Name = "загрузитьToolStripMenuItem";
            this.загрузитьToolStripMenuItem.Size = new System.Drawing.Size(129, 22);
            this.загрузитьToolStripMenuItem.Text = "Загрузить";
            this.загрузитьToolStripMenuItem.Click += new System.EventHandler(this.загрузитьToolStripMenuItem_Click);
            // 
            // выходToolStripMenuItem
            // 
            this.выходToolStripMenuItem.Name = "выходToolStripMenuItem";
            this.выходToolStripMenuItem.Size = new System.Drawing.Size(129, 22);
            this.выходToolStripMenuItem.Text = "Выход";
            this.выходToolStripMenuItem.Click += new System.EventHandler(this.выходToolStripMenuItem_Click);
            // 
            // EditTabs
            // 
            this.EditTabs.Controls.Add(this.NodesPage);
            this.EditTabs.Controls.Add(this.BarPage);
            this.EditTabs.Controls.Add(this.AreasPage);
            this.EditTabs.Controls.Add(this.MaterialsPage);
            this.EditTabs.Controls.Add(this.PGPage);
            this.EditTabs.Controls.Add(this.FuncPage);
            this.EditTabs.Location = new System.Drawing.Point(0, 27);
            this.EditTabs.Name = "EditTabs";
            this.EditTabs.SelectedIndex = 0;
            this.EditTabs.Size = new System.Drawing.Size(1102, 675);
            this.EditTabs.TabIndex = 1;
            this.EditTabs.Tag = "";
            // 
            // NodesPage
            // 
            this.NodesPage.Controls.Add(this.NodesDGV);
            this.NodesPage.Location = new System.Drawing.Point(4, 22);
            this.NodesPage.Name = "NodesPage";
            this.NodesPage.Padding = new System.Windows.Forms.Padding(3);
            this.NodesPage.Size = new System.Drawing.Size(1094, 649);
            this.NodesPage.TabIndex = 0;
            this.NodesPage.Text = "Узлы, кинематические ограничения, сосредоточенные нагрузки";
            this.NodesPage.UseVisualStyleBackColor = true;
            // 
            // NodesDGV
            // 
            this.NodesDGV.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.NodesDGV.Location = new System.Drawing.Point(0, 0);
            this.NodesDGV.Name = "NodesDGV";
            this.NodesDGV.Size = new System.Drawing.Size(1094, 648);
            this.NodesDGV.TabIndex = 0;
            // 
            // BarPage
            // 
            this.BarPage.Controls.Add(this.BarsDGV);
            this.BarPage.Location = new System.Drawing.Point(4, 22);
            this.BarPage.Name = "BarPage";
            this.BarPage.Padding = new System.Windows.Forms.Padding(3);
            this.BarPage.Size = new System.Drawing.Size(1094, 649);
            this.BarPage.TabIndex = 1;
            this.BarPage.Text = "Стержни";
            this.BarPage.UseVisualStyleBackColor = true;
            // 
            // BarsDGV
            // 
            this.BarsDGV.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.BarsDGV.Location = new System.Drawing.Point(0, 0);
            this.BarsDGV.Name = "BarsDGV";
            this.BarsDGV.Size = new System.Drawing.Size(1094, 648);
            this.BarsDGV.TabIndex = 0;
            // 
            // AreasPage
            // 
            this.AreasPage.Controls.Add(this.AreasDGV);
            this.AreasPage.Location = new System.Drawing.Point(4, 22);
            this.AreasPage.Name = "AreasPage";
            this.AreasPage.Padding = new System.Windows.Forms.Padding(3);
            this.AreasPage.Size = new System.Drawing.Size(1094, 649);
            this.AreasPage.TabIndex = 2;
            this.AreasPage.Text = "Поперечные сечения";
            this.AreasPage.UseVisualStyleBackColor = true;
            // 
            // AreasDGV
            // 
            this.AreasDGV.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.AreasDGV.Location = new System.Drawing.Point(0, 0);
            this.AreasDGV.Name = "AreasDGV";
            this.AreasDGV.Size = new System.Drawing.Size(1094, 649);
            this.AreasDGV.TabIndex = 0;
            // 
            // MaterialsPage
            // 
            this.MaterialsPage.Controls.Add(this.MaterialsDGV);
            this.MaterialsPage.Location = new System.Drawing.Point(4, 22);
            this.MaterialsPage.Name = "MaterialsPage";
            this.MaterialsPage.Padding = new System.Windows.Forms.Padding(3);
            this.MaterialsPage.Size = new System.Drawing.Size(1094, 649);
            this.MaterialsPage.TabIndex = 3;
            this.MaterialsPage.Text = "Материалы";
            this.MaterialsPage.UseVisualStyleBackColor = true;
            // 
            // MaterialsDGV
            // 
            this.MaterialsDGV.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.MaterialsDGV.Location = new System.Drawing.Point(0, 0);
            this.MaterialsDGV.Name = "MaterialsDGV";
            this.MaterialsDGV.Size = new System.Drawing.Size(1094, 648);
            this.MaterialsDGV.TabIndex = 0;
            // 
            // PGPage
            // 
            this.PGPage.Controls.Add(this.PGDGV);
            this.PGPage.Location = new System.Drawing.Point(4, 22);
            this.PGPage.Name = "PGPage";
            this.PGPage.Padding = new System.Windows.Forms.Padding(3);
            this.PGPage.Size = new System.Drawing.Size(1094, 649);
            this.PGPage.TabIndex = 4;
            this.PGPage.Text = "Нагрузки по длинне стержня";
            this.PGPage.UseVisualStyleBackColor = true;
            // 
            // PGDGV
            // 
            this.PGDGV.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.PGDGV.Location = new System.Drawing.Point(0, 0);
            this.PGDGV.Name = "PGDGV";
            this.PGDGV.Size = new System.Drawing.Size(1094, 649);
            this.PGDGV.TabIndex = 0;
            // 
            // FuncPage
            // 
            this.FuncPage.Controls.Add(this.FuncDGV);
            this.FuncPage.Location = new System.Drawing.Point(4, 22);
            this.FuncPage.Name = "FuncPage";
            this.FuncPage.Padding = new System.Windows.Forms.Padding(3);
            this.FuncPage.Size = new System.Drawing.Size(1094, 649);
            this.FuncPage.TabIndex = 5;
            this.FuncPage.Text = "Функции";
            this.FuncPage.UseVisualStyleBackColor = true;
            // 
            // FuncDGV
            // 
            this.FuncDGV.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.FuncDGV.Location = new System.Drawing.Point(0, 0);
            this.FuncDGV.Name = "FuncDGV";
            this.FuncDGV.Size = new System.Drawing.Size(1094, 649);
            this.FuncDGV.TabIndex = 0;
            // 
            // рассчитатьToolStripMenuItem
            // 
            this.рассчитатьToolStripMenuItem.Name = "рассчитатьToolStripMenuItem";
            this.рассчитатьToolStripMenuItem.Size = new System.Drawing.Size(77, 20);
            this.рассчитатьToolStripMenuItem.Text = "Рассчитать";
            this.рассчитатьToolStripMenuItem.Click += new System.EventHandler(this.рассчитатьToolStripMenuItem_Click);
            // 
            // InputDataForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1101, 700);
            this.Controls.Add(this.EditTabs);
            this.Controls.Add(this.MainMenu);
            this.MainMenuStrip = this.MainMenu;
            this.Name = "InputDataForm";
            this.Text = "Ввод данных конструкции";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.InputDataForm_FormClosed);
            this.Resize += new System.EventHandler(this.InputDataForm_Resize);
            this.MainMenu.ResumeLayout(false);
            this.MainMenu.PerformLayout();
            this.EditTabs.ResumeLayout(false);
            this.NodesPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.NodesDGV)).EndInit();
            this.BarPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.BarsDGV)).EndInit();
            this.AreasPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.AreasDGV)).EndInit();
            this.MaterialsPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.MaterialsDGV)).EndInit();
            this.PGPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.PGDGV)).EndInit();
            this.FuncPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.FuncDGV)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Members
        // <summary>
        // Главное меню формы, содержащее все команды
        // </summary>
        private System.Windows.Forms.MenuStrip MainMenu;
        // <summary>
        // Меню "Файл"
        // </summary>
        private System.Windows.Forms.ToolStripMenuItem файлToolStripMenuItem;
        // <summary>
        // Вкладки для ввода данных
        // </summary>
        private System.Windows.Forms.TabControl EditTabs;
        // <summary>
        // Вкладка для ввода данных об узлах и конечных ограничениях
        // </summary>
        private System.Windows.Forms.TabPage NodesPage;
        // <summary>
        // Вкладка для ввода информации о стержнях
        // </summary>
        private System.Windows.Forms.TabPage BarPage;
        // <summary>
        // Вкладка для ввода информации о сечениях
        // </summary>
        private System.Windows.Forms.TabPage AreasPage;
        // <summary>
        // Вкладка для ввода информации о материалах
        // </summary>
        private System.Windows.Forms.TabPage MaterialsPage;
        // <summary>
        // Меню пунктом сохранить
        // </summary>
        private System.Windows.Forms.ToolStripMenuItem сохранитьToolStripMenuItem;
        // <summary>
        // Меню пунктом загрузить файл
        // </summary>
        private System.Windows.Forms.ToolStripMenuItem загрузитьToolStripMenuItem;
        // <summary>
        // Меню пунктом выход из программы
        // </summary>
        private System.Windows.Forms.ToolStripMenuItem выходToolStripMenuItem;
        // <summary>
        // Вкладка для ввода информации о нагрузках по длине стержня
        // </summary>
        private System.Windows.Forms.TabPage PGPage;
        // <summary>
        // Вкладка для ввода информации о функциях
        // </summary>
        private System.Windows.Forms.TabPage FuncPage;
        // <summary>
        // Data grid view, содержащий информацию об узлах
        // </summary>
        public System.Windows.Forms.DataGridView NodesDGV;
        // <summary>
        // Data grid view, содержащий информацию о стержнях
        // </summary>
        public System.Windows.Forms.DataGridView BarsDGV;
        // <summary>
        // Data grid view, содержащий информацию о площадях сечениях
        // </summary>
        public System.Windows.Forms.DataGridView AreasDGV;
        // <summary>
        // Data grid view, содержащий информацию о материалах
        // </summary>
        public System.Windows.Forms.DataGridView MaterialsDGV;
        // <summary>
        // Data grid view, содержащий информацию о нагрузках по длине стержня
        // </summary>
        public System.Windows.Forms.DataGridView PGDGV;
        // <summary>
        // Data grid view, содержащий информацию о функциях
        // </summary>
        public System.Windows.Forms.DataGridView FuncDGV;
        // <summary>
        // Меню, с помощью которого все данные передаются в модуль расчетов
        // </summary>
        private System.Windows.Forms.ToolStripMenuItem рассчитатьToolStripMenuItem;
        // <summary>
        // Класс чтения из Xml-файла
        // </summary>
        private XmlReaderToDGV.DataForXmlReader XmlData;
        // <summary>
        // Ссылка на родительскую форму
        // </summary>
        private System.Windows.Forms.Form MainForm;
        #endregion
    }
    #region CompilerErrorForm
    // <summary>
    // Данный класс реализует отдельную форму, которая содержит информацию об ошибках
    // </summary>
    public partial class CompilerErrorForm : Form
    {
        internal System.Windows.Forms.RichTextBox errors;

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.errors = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // errors
            // 
            this.errors.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.errors.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.errors.Location = new System.Drawing.Point(0, -1);
            this.errors.Name = "errors";
            this.errors.ReadOnly = true;
            this.errors.Size = new System.Drawing.Size(688, 384);
            this.errors.TabIndex = 0;
            this.errors.Text = "";
            // 
            // CompilerErrorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(743, 425);
            this.Controls.Add(this.errors);
            this.Name = "CompilerErrorForm";
            this.Text = "CompilerErrorForm";
            this.Resize += new System.EventHandler(this.CompilerErrorForm_Resize);
            this.ResumeLayout(false);

        }
    }
    #endregion
    #endregion

}
