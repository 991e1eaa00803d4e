using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BarsCalculator;
using XmlIOsystem;

namespace Tests
{
    /// <summary>
    /// Drives the programs' windows as a user does: the main window's button, the menus, typing into
    /// grid cells, and answering the message boxes and file dialogs that come up.
    /// </summary>
    static class Ui
    {
        public static readonly List<string> Answered = new List<string>();

        /// <summary>
        /// Answers the next modal window from a WinForms timer: a file dialog gets fileName and is
        /// accepted, a message box is closed with the given result. Its caption is kept.
        /// </summary>
        public static void Answer(DialogResult result, string fileName = null)
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                Form modal = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (modal == null) return;
                timer.Stop();
                Answered.Add(modal.Text);
                ComboBox name = All(modal).OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                if (fileName != null && name != null)
                {
                    name.Text = fileName;
                    modal.AcceptButton.PerformClick();
                }
                else
                    modal.DialogResult = result;
            };
            timer.Start();
        }

        static IEnumerable<Control> All(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control inner in All(child)) yield return inner;
            }
        }

        /// <summary>
        /// Opens the data form as BarsCalculator does, from the main window's button, runs the job
        /// on it, and closes every window afterwards.
        /// </summary>
        public static void WithDataForm(Action<InputDataForm, MainForm> job)
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            var main = new MainForm();
            try
            {
                main.Show();
                ((Button)main.Controls["ExecutePreprocessor"]).PerformClick();
                Application.DoEvents();
                job(Application.OpenForms.OfType<InputDataForm>().Last(), main);
            }
            finally
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) f.Close();
                main.Dispose();
                Application.DoEvents();
            }
        }

        public static void Click(InputDataForm form, string text)
        {
            var items = form.MainMenuStrip.Items.Cast<ToolStripMenuItem>();
            items.Concat(items.SelectMany(i => i.DropDownItems.Cast<ToolStripMenuItem>())).First(i => i.Text == text).PerformClick();
            Application.DoEvents();
        }

        /// <summary>
        /// Types text into a cell and then moves on to the next cell of the row, which validates
        /// and commits the edit.
        /// </summary>
        public static void Type(DataGridView grid, int row, int column, string text)
        {
            grid.CurrentCell = grid.Rows[row].Cells[column];
            grid.BeginEdit(true);
            grid.EditingControl.Text = text;
            grid.NotifyCurrentCellDirty(true);
            grid.CurrentCell = grid.Rows[grid.CurrentCell.RowIndex].Cells[(column + 1) % grid.ColumnCount];
            Application.DoEvents();
        }

        /// <summary>
        /// Loads a model as the user does, through Файл → Загрузить.
        /// </summary>
        public static void Load(InputDataForm form, string xml)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            File.WriteAllText(path, xml);
            Answer(DialogResult.OK, path);
            Click(form, "Загрузить");
        }
    }

    /// <summary>
    /// Writes a model in the data form's XML: a straight cantilever of length 1 along X, fixed at
    /// node 1, loaded at node 2, with node 3 giving the XY plane; E = 2e11, G = 8e10, A = 1e-4,
    /// Iy = Iz = 1e-8.
    /// </summary>
    static class Model
    {
        public static string Node(int number, double x, double y, string force, bool blocked, string constraint = "0;0;0")
        {
            return "<Nodes><Номер>" + number + "</Номер><Y>" + y + "</Y><X>" + x + "</X><Z>0</Z>"
                + "<Огр_перемещений_1>" + constraint + "</Огр_перемещений_1><Огр_перемещений_2>0;0;0</Огр_перемещений_2>"
                + "<Сила>" + force + "</Сила><Момент>0;0;0</Момент><Огр_поворотов_1>0;0;0</Огр_поворотов_1><Огр_поворотов_2>0;0;0</Огр_поворотов_2>"
                + "<Запрет_перемещений>" + (blocked ? "true" : "false") + "</Запрет_перемещений>"
                + "<Запрет_поворотов>" + (blocked ? "true" : "false") + "</Запрет_поворотов></Nodes>";
        }

        public static string Bar(int number, int begin, int end, int xy)
        {
            return "<Bars><Начальный_узел>" + begin + "</Начальный_узел><Конечный_узел>" + end + "</Конечный_узел><Номер>" + number
                + "</Номер><Сечение>1</Сечение><Материал>1</Материал><Нагрузка>1</Нагрузка><Узел_плоскости_XY>" + xy + "</Узел_плоскости_XY></Bars>";
        }

        public static string Function(int number, string body)
        {
            return "<Functions><Номер>" + number + "</Номер><Функция>" + body + "</Функция><Мин_число_точек>1</Мин_число_точек></Functions>";
        }

        public static string Cantilever(string tipForce, string rest = "", string stiffness = "1e-8", string tip = null, string load = "5; 5; 5")
        {
            return "<BarsXmlData>" + Node(1, 0, 0, "0;0;0", true) + (tip ?? Node(2, 1, 0, tipForce, false)) + Node(3, 0, 1, "0;0;0", false)
                + Bar(1, 1, 2, 3)
                + "<Areas><Номер>1</Номер><Iy>4</Iy><Iz>4</Iz><Yp>5</Yp><Ym>5</Ym><Zp>5</Zp><Zm>5</Zm><A>3</A></Areas>"
                + "<Materials><Номер>1</Номер><E>1</E><aT>5</aT><G>2</G></Materials>"
                + "<PG><Силы_qx_qy_qz>" + load + "</Силы_qx_qy_qz><Моменты_mx_my_mz>5; 5; 5</Моменты_mx_my_mz><T0>5</T0><Номер>1</Номер><Ty>5</Ty><Tz>5</Tz></PG>"
                + Function(1, "2e11") + Function(2, "8e10") + Function(3, "1e-4") + Function(4, stiffness) + Function(5, "0") + rest
                + "</BarsXmlData>";
        }
    }
}
