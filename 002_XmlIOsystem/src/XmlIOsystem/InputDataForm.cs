namespace XmlIOsystem
{
    #region Using
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.CodeDom.Compiler;
    using System.Reflection;
    using System.IO;
    using XmlReaderToDGV;
    using Microsoft.CSharp;
    using CalcProcessor;

    #endregion

    #region Main Form
    /// <summary>
    /// Класс формы ввода данных
    /// </summary>
    public partial class InputDataForm : Form
    {
        #region Конструкторы

        /// <summary>
        /// Конструктор класса формы ввода данных конструкции
        /// </summary>
        /// <param name="aParent">Родительская форма</param>
        public InputDataForm(Form aParent)
            : this()
        {
            MainForm = aParent;
        }

        /// <summary>
        /// Конструктор класса формы ввода данных конструкции
        /// </summary>
        internal InputDataForm()
        {
            InitializeComponent();

            // Constructing objects manging the data.
            XmlData = new DataForXmlReader("BarsXmlData.xsd",
                new DataGridView[] { NodesDGV, BarsDGV, AreasDGV, MaterialsDGV, PGDGV, FuncDGV },
                new string[] { "Nodes", "Bars", "Areas", "Materials", "PG", "Functions" },
                new int[][] { new int[] { 0, 2, 1, 3, 6, 7, 4, 5, 8, 9, 10, 11}, 
                              new int[] { 1, 2, 0, 3, 5, 4, 6 } , 
                              new int[] { 0, 3, 2, 4, 5, 6, 7, 1}, 
                              new int[] { 0, 1, 3, 2 }, 
                              new int[] { 1, 2, 3, 0, 4, 5}, 
                              new int[] { 0, 1, 2 } });

            // Adding hooks to validation events
            DataGridViewCellValidatingEventHandler[] CellParsing = new DataGridViewCellValidatingEventHandler[]
            {
                new DataGridViewCellValidatingEventHandler(CellParsingNodes),
                new DataGridViewCellValidatingEventHandler(CellParsingBars),
                new DataGridViewCellValidatingEventHandler(CellParsingAreas),
                new DataGridViewCellValidatingEventHandler(CellParsingMaterials),
                new DataGridViewCellValidatingEventHandler(CellParsingPG),
                new DataGridViewCellValidatingEventHandler(CellParsingFunc)
            };

            for (int i = 0; i < XmlData.Datas.Length; i++)
            {
                XmlData.Datas[i].DataError += new DataGridViewDataErrorEventHandler(DGVs_DataError);
                XmlData.Datas[i].CellValidating += CellParsing[i];
            }
        }

        #endregion

        #region EventHandlers
        /// <summary>
        /// Hook for saving data in xml file
        /// </summary>        
        private void сохранитьToolStripMenuItem_Click(object sender, EventArgs e)
        {
            XmlData.SaveToFile();
        }

        /// <summary>
        /// Hook for loading data from xml file
        /// </summary>
        private void загрузитьToolStripMenuItem_Click(object sender, EventArgs e)
        {
            XmlData.LoadFromFile();
        }

        /// <summary>
        /// Hook for closing Form
        /// </summary>
        private void выходToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Hook for InputDataForm resize event
        /// </summary>
        private void InputDataForm_Resize(object sender, EventArgs e)
        {
            EditTabs.Size = ClientSize;
            // Under Mono auto-scaling raises Resize inside InitializeComponent, before XmlData is made.
            if (XmlData.Datas == null) return;
            for (int i = 0; i < EditTabs.TabCount; i++)
            {
                XmlData.Datas[i].Size = EditTabs.TabPages[EditTabs.SelectedIndex].ClientSize;
            }
        }

        /// <summary>
        /// Hook for InputDataForm closing event
        /// </summary>
        private void InputDataForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (MainForm != null && MainForm.IsDisposed != true)
            {
                MainForm.Focus();
            }
        }

        /// <summary>
        /// Hook on clicking 'Calculate' Menu Strip
        /// </summary>
        private void рассчитатьToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var SendedData = new OutputClass();

            try
            {
                SendedData.SetDictionaries(this, NodesDGV, BarsDGV, AreasDGV, MaterialsDGV, PGDGV);
                CalcProcessor.Calc(SendedData);
            }
            catch(FormatException)
            {
            }
        }

        #region CellValidating
        /// <summary>
        /// Compiles source code
        /// </summary>
        private CompilerResults Compile(string Source)
        {
            // Initialize C# code provider class instance.
            CodeDomProvider CSProv = new CSharpCodeProvider();
            // Initialize compiler settings class.
            CompilerParameters CSParams = new CompilerParameters(new string[] { "System.dll", new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath}, null);
            CSParams.GenerateInMemory = true;
            // Compile our code.
            return CSProv.CompileAssemblyFromSource(CSParams, Source);
        }

        /// <summary>
        /// Compiles DataGridView row into code
        /// </summary>
        /// <exception cref="System.ArgumentException">
        /// The data Grid view have the wrong structure.
        /// </exception>
        public DelegateContainer CompileAndGetDelegateContainer(DataGridView DGV)
        {
            if (DGV.ColumnCount != 3) throw new ArgumentException("DGV is invalid");

            string ArrayDelegateCode = File.ReadAllText("_ArrayDelegate_notCompile.cs");
            string ArrayDelegateFieldCode = File.ReadAllText("_ArrayDelegate_ListAdd_NotCompile.cs");
            string FieldCode = "";
            for (int i = 0; i < DGV.RowCount; i++)
            {
                if (DGV.Rows[i].IsNewRow) continue;

                string Number = DGV.Rows[i].Cells[0].Value.ToString();
                string Delegate = DGV.Rows[i].Cells[1].Value.ToString();
                string MinCountOfPoint = DGV.Rows[i].Cells[2].Value.ToString();

                string Tmp = ArrayDelegateFieldCode;
                Tmp = Tmp.Replace("%delegate%", Delegate);
                Tmp = Tmp.Replace("%number%", Number);
                Tmp = Tmp.Replace("%MinCountOfPoint%", MinCountOfPoint);
                FieldCode += "\r\n" + Tmp;
            }
            string CodeToCompile = ArrayDelegateCode.Replace("%AddListCode%", FieldCode);
            File.WriteAllText("codetocompile.cs", CodeToCompile);

            var CompilerResults = Compile(CodeToCompile);
            if (CompilerResults.NativeCompilerReturnValue == 0)
            {
                Assembly CompiledAssembly = CompilerResults.CompiledAssembly;
                //Get a Type object from the assembly.
                Type objType = CompiledAssembly.GetType("Functions.ArrayDelegate");
                // Create an instance of the compiled type.
                var instObj = Activator.CreateInstance(objType);
                return (DelegateContainer)instObj;
            }
            ErrorMessage(CompilerResults, CodeToCompile);
            return null;
        }

        /// <summary>
        /// Builds message that are displayed if compilation is failed
        /// </summary>
        private void ErrorMessage(CompilerResults CRS, string Code)
        {
            DialogResult MBAnswer = MessageBox.Show("Ошибка при компиляции заданных функций. Показать окно детализации ошибок?",
                    "Ошибка ввода", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

            if (MBAnswer != DialogResult.Yes)
                return;

            var FormError = new CompilerErrorForm();

            List<string> ErrorMsg = new List<string>();
            foreach (CompilerError T in CRS.Errors)
            {
                ErrorMsg.Add(T.ErrorNumber + ": " + T.ErrorText + " at line " + T.Line + "\n");
            }

            ErrorMsg.Add("\n\n Source: \n");
            var SR = new StringReader(Code);
            int line = 1;
            while (SR.Peek() != -1)
            {
                ErrorMsg.Add(line.ToString() + ": " + SR.ReadLine());
                line++;
            }
            SR.Close();
            FormError.errors.Lines = ErrorMsg.ToArray();
            FormError.Show();
        }

        /// <summary>
        /// Checks whether Function is valid by compiling it
        /// </summary>
        private bool ConvertToCode(object Value)
        {
            try
            {
                string ArrayDelegateCode = File.ReadAllText("_ArrayDelegate_notCompile.cs");
                string CodeToCompile = File.ReadAllText("_ArrayDelegate_ListAdd_NotCompile.cs");
                 CodeToCompile = CodeToCompile.Replace("%delegate%", Value.ToString());
                 CodeToCompile = CodeToCompile.Replace("%number%", 1.ToString());
                 CodeToCompile = CodeToCompile.Replace("%MinCountOfPoint%", 1.ToString());

                CodeToCompile = ArrayDelegateCode.Replace("%AddListCode%", CodeToCompile);

                var CompilerResults = Compile(CodeToCompile);
                if (CompilerResults.NativeCompilerReturnValue == 0)
                {
                    return true;
                }
                ErrorMessage(CompilerResults, CodeToCompile);
                return false;
            }
            catch (Exception e)
            {
                MessageBox.Show("Неожиданная ошибка при компиляции заданных функций с сообщением:\r\n" +
                    e.Message, "Ошибка ввода", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        /// <summary>
        /// Данный обработчик добавляется для обработки случаев ввода неправильных данных
        /// </summary>
        private void DGVs_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            MessageBox.Show("Неправильный ввод! Проверьте корректность ввода данных", "Ошибка ввода",
                MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, 0);
            e.Cancel = true;
        }

        /// <summary>
        /// Создает вектор указанного формата из строки Value, при ошибке выдает окно сообщения
        /// </summary>
        private bool ConvertToVectorD(object Value)
        {
            try
            {
                Value = new Vector3d(Value.ToString());
                return true;
            }
            catch (ArgumentException)
            {
                MessageBox.Show("Введено неправильное значение вектора. Пример правильно воода значения: " +
                                                      new Vector3d(new double[] { -1.854556E2, -1.854556E2, System.Math.PI }).ToString(new string[] { "G", "e", "e" }),
                                                      "Ошибка ввода", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Value = null;
            }
            return false;
        }

        /// <summary>
        /// Создает вектор указанного формата из строки Value, при ошибке выдает окно сообщения
        /// </summary>
        private bool ConvertToVectorI(object Value)
        {
            try
            {
                Value = new Vector3i(Value.ToString());
                return true;
            }
            catch (ArgumentException)
            {
                MessageBox.Show("Введено неправильное значение вектора. Пример правильно воода значения: " +
                    "3." + System.Threading.Thread.CurrentThread.CurrentUICulture.NumberFormat.NumberDecimalSeparator + "5e3",
                                                      "Ошибка ввода", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Value = null;
            }
            return false;
        }


        /// <summary>
        /// Раздел для обработчиков события CellValidating для узлов
        /// </summary>
        private void CellParsingNodes(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (e == null || e.FormattedValue == null) return;
            e.Cancel = false;

            object Value = e.FormattedValue;

            switch (e.ColumnIndex)
            {
                case 4:
                    e.Cancel = !ConvertToVectorD(Value);
                    break;
                case 5:
                    e.Cancel = !ConvertToVectorD(Value);
                    break;
                case 6:
                    e.Cancel = !ConvertToVectorD(Value);
                    break;
                case 7:
                    e.Cancel = !ConvertToVectorD(Value);
                    break;
                case 8:
                    e.Cancel = !ConvertToVectorD(Value);
                    break;
                case 9:
                    e.Cancel = !ConvertToVectorD(Value);
                    break;
            }
        }

        /// <summary>
        /// Раздел для обработчиков события CellValidating для стержней
        /// </summary>
        private void CellParsingBars(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (e == null || e.FormattedValue == null) return;

            object Value = e.FormattedValue;
            e.Cancel = false;
        }

        /// <summary>
        /// Раздел для обработчиков события CellValidating для Сечений
        /// </summary>
        private void CellParsingAreas(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (e == null || e.FormattedValue == null) return;

            object Value = e.FormattedValue;
            e.Cancel = false;
        }

        /// <summary>
        /// Раздел для обработчиков события CellValidating для материалов
        /// </summary>
        private void CellParsingMaterials(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (e == null || e.FormattedValue == null) return;

            object Value = e.FormattedValue;
            e.Cancel = false;
        }

        /// <summary>
        /// Раздел для обработчиков события CellValidating для сосредоточенных нагрузок
        /// </summary>
        private void CellParsingPG(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (e == null || e.FormattedValue == null) return;

            object Value = e.FormattedValue;
            e.Cancel = false;

            switch (e.ColumnIndex)
            {
                case 0:
                    e.Cancel = !ConvertToVectorI(Value);
                    break;
                case 1:
                    e.Cancel = !ConvertToVectorI(Value);
                    break;
            }
        }

        /// <summary>
        /// Раздел для обработчиков события CellValidating для функций
        /// </summary>
        private void CellParsingFunc(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // An empty cell, such as that of the new row, holds no function yet to compile.
            if (e == null || e.FormattedValue == null || e.FormattedValue.ToString() == "") return;

            object Value = e.FormattedValue;
            e.Cancel = false;
            switch (e.ColumnIndex)
            {
                case 1:
                    e.Cancel = !ConvertToCode(Value);
                    break;
            }
        }
        #endregion

        #endregion
    }
    /// <summary>
    /// Данный класс реализует отдельную форму, которая содержит информацию об ошибках
    /// </summary>
    public partial class CompilerErrorForm : Form
    {
        public CompilerErrorForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hook for CompilerErrorForm resize event
        /// </summary>
        private void CompilerErrorForm_Resize(object sender, EventArgs e)
        {
            errors.Size = ClientSize;
        }
    }
    #endregion
}
