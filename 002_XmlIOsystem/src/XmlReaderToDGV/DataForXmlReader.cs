/*
 * Binds several DataGridView controls to one DataSet whose tables are defined by an XML schema
 * file, and loads or saves that data set as XML chosen through file dialogs. The arrays passed to
 * the constructor are matched by position: grid i shows table i and takes column order i. The
 * constructor reads the schema, points each grid at its table, hooks a handler that fills new rows
 * with defaults, and then reorders the columns. LoadFromFile and SaveToFile both go through
 * FileIO, which runs the operation only when the dialog returns OK.
 */
using System;
using System.Xml;
using System.Data;
using System.Windows.Forms;

namespace XmlReaderToDGV
{
    public struct DataForXmlReader
    {
        string _XmlSchema;
        DataGridView[] _Datas;
        string[] _Tables;
        /// <summary>
        /// One array per grid; entry i is the display position given to that grid's column i.
        /// </summary>
        int[][] _Order;
        DataSet _DS;

        public DataSet DS
        {
            get { return _DS; }
        }

        public DataGridView[] Datas
        {
            get { return _Datas; }
        }

        public string XmlSchema
        {
            get { return _XmlSchema; }
        }

        public string[] Tables
        {
            get { return _Tables; }
        }

        /// <summary>
        /// Fills each cell of a row the grid is about to offer, choosing a zero-like value from the
        /// cell's value type name. Cells of any other type keep no value.
        /// </summary>
        void OnDefaultValuesNeeded(object o, DataGridViewRowEventArgs e)
        {
            int CellsCount = e.Row.Cells.Count;
            for (int Cells_Index = 0; Cells_Index < CellsCount; Cells_Index++)
            {
                string TypeName = e.Row.Cells[Cells_Index].ValueType.Name;

                switch (TypeName)
                {
                    case "Double":
                        e.Row.Cells[Cells_Index].Value = 0.0;
                        break;
                    case "Boolean":
                        e.Row.Cells[Cells_Index].Value = false;
                        break;
                    case "UInt64":
                        e.Row.Cells[Cells_Index].Value = (ulong)0;
                        break;
                    case "String":
                        // A string column named "Функция" gets "0"; every other string column gets
                        // "0;0;0".
                        if (((DataGridView)o).Columns[e.Row.Cells[Cells_Index].ColumnIndex].Name ==  "Функция")
                            e.Row.Cells[Cells_Index].Value = "0";
                        else
                            e.Row.Cells[Cells_Index].Value = "0;0;0";
                        break;
                    default: break;
                }
            }
        }
        /// <summary>
        /// The grid and table arrays must be non-empty, and all three arrays must have equal
        /// length. A null aOrder passes the first checks and then throws NullReferenceException at
        /// the length comparison.
        /// </summary>
        public DataForXmlReader(string aXmlSchema, DataGridView[] aDatas, string[] aTables, int[][] aOrder)
        {
            if (aDatas == null || aDatas.Length < 1)
                throw new ArgumentException("aDatas == null or aDatas.Length < 1");
            if (aTables == null || aTables.Length < 1)
                throw new ArgumentException("aTables == null or aTabes.Length < 1");
            if (aDatas.Length != aTables.Length || aDatas.Length != aOrder.Length)
                throw new ArgumentException("aDatas.Length != aTables.Length");
            
            _XmlSchema = aXmlSchema;
            // The arrays are cloned shallowly, so the caller can't change which grids or tables
            // are used, but the grid objects are still shared.
            _Datas = (DataGridView[])aDatas.Clone();
            _Tables = (string[])aTables.Clone();
            _Order = (int[][])aOrder.Clone();
            _DS = new DataSet();

            _DS.ReadXmlSchema(XmlSchema);
            for (int Datas_Index = 0; Datas_Index < Datas.Length; Datas_Index++)
            {
                Datas[Datas_Index].DataSource = _DS;
                Datas[Datas_Index].AutoGenerateColumns = true;
                Datas[Datas_Index].AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                Datas[Datas_Index].DefaultValuesNeeded += new DataGridViewRowEventHandler(OnDefaultValuesNeeded);
                // Setting a table name that the schema doesn't define throws ArgumentException.
                // The grid is then detached and a message is shown, and the rethrow makes
                // construction fail.
                try {
                    Datas[Datas_Index].DataMember = Tables[Datas_Index];
                } catch (ArgumentException) {
                    Datas[Datas_Index].DataSource = null;
                    MessageBox.Show("Невозможно считать информацию о столбцах таблицы. " +
                        "Видимо, введена несоответствующая xml-схема (проверьте файл '" +
                        XmlSchema + "'). Имя запрошенной таблицы '" + Tables[Datas_Index] + "'",
                        "Ошибка при чтении схемы файлов проекта",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    throw;
                }

                // For example, an order of {2,0,1} shows column 1 first, column 2 second and
                // column 0 third. Any exception here, such as more entries than columns, is
                // swallowed, and assignments made before it stay.
                try {
                    for (int i = 0; i < aOrder[Datas_Index].Length; i++)
                    {
                        Datas[Datas_Index].Columns[i].DisplayIndex = aOrder[Datas_Index][i];
                    }
                } catch { }
            }
        }

        /// <summary>
        /// Returns false when the dialog is cancelled, in which case the operation is never run. The
        /// dialog is disposed afterwards.
        /// </summary>
        bool FileIO(FileDialog FD, Operation IOOperation)
        {
            using (FD)
            {
                FD.Filter = "Xml files (*.xml)|*.xml";
                if (FD.ShowDialog() != DialogResult.OK)
                    return false;
                else
                {
                    IOOperation(FD.FileName);
                    return true;
                }
            }
        }

        public bool LoadFromFile()
        {
            // Copied to locals because an anonymous method inside a struct cannot use this.
            DataSet aDS = DS;
            DataGridView[] aDatas = Datas;
            // The data set is emptied only once a file is chosen, so cancelling the dialog keeps
            // the data.
            return FileIO(new OpenFileDialog(), delegate(string FileName) {
                aDS.Clear();
                // Under Mono, rows read while a grid offers its new row leave the last one shown as
                // that placeholder, which OutputClass skips, so the new row is offered after reading.
                foreach (DataGridView D in aDatas) D.AllowUserToAddRows = false;
                aDS.ReadXml(FileName);
                foreach (DataGridView D in aDatas) D.AllowUserToAddRows = true;
            } );
        }
        
        public bool SaveToFile()
        {
            DataSet aDS = DS;
            // WriteXml with only a file name writes the rows without an inline schema.
            return FileIO(new SaveFileDialog(), delegate(string FileName) { aDS.WriteXml(FileName); } );
        }

        delegate void Operation(string FileName);
    }
}
