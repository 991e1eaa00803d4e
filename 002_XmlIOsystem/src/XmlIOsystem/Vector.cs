namespace XmlIOsystem
{
    using System;
    /// <summary>
    /// Класс, который реализует трехмерный вектор целых чисел
    /// </summary>
    public sealed class Vector3i
    {
        /// <summary>
        /// Размерность вектора
        /// </summary>
        private const int N = 3;

        /// <summary>
        /// Компоненты вектора
        /// </summary>
        private int[] V = new int[N];

        /// <summary>
        /// Конструктор, конструирующий вектор из строки указанного формата
        /// </summary>
        public Vector3i(string Vector)
        {
            string[] s = new string[N];
            int j = 0, ii = 0;
            for (int i = 0; i < Vector.Length; i++)
            {
                if (Vector[i] == ';')
                {
                    s[ii++] = Vector.Substring(j, i - j).Trim();
                    j = i = i + 1;
                }
                if (ii >= N)
                    break;
            }
            if (ii == 2)
            {
                s[2] = Vector.Substring(j).Trim();
            }
            for (int i = 0; i < N; i++)
            {
                if (int.TryParse(s[i], out V[i]) != true)
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Конструктор, конструирующий вектор из строки указанного формата
        /// </summary>
        public Vector3i(object str) :
            this(str.ToString())
        {
        }

        /// <summary>
        /// Возвращает компоненты вектора
        /// </summary>
        public int this[int index]
        {
            get { return V[index]; }
        }

        /// <summary>
        /// Конструктор, конструирующий вектор из массива aV
        /// </summary>
        public Vector3i(int[] aV)
        {
            for (int i = 0; i < N; i++)
                V[i] = aV[i];
        }

        /// <summary>
        /// Перегрузка функции для преобразования вектора в строку
        /// </summary>
        public override string ToString()
        {
            string res = "";
            for (int i = 0; i < N; i++)
                if (i != 2)
                    res += V[i].ToString() + "; ";
                else
                    res += V[i].ToString();
            return res;
        }
    }

    /// <summary>
    /// Класс, который реализует трехмерный вектор вещественных чисел
    /// </summary>
    public sealed class Vector3d
    {
        #region Members
        /// <summary>
        /// Размерность вектора
        /// </summary>
        private const int N = 3;

        /// <summary>
        /// Компоненты вектора
        /// </summary>
        private double[] V = new double[N];

        /// <summary>
        /// Конструктор, конструирующий вектор из строки указанного формата
        /// </summary>
        public Vector3d(string Vector)
        {
            string[] s = new string[N];
            int j = 0, ii = 0;
            for (int i = 0; i < Vector.Length; i++)
            {
                if (Vector[i] == ';')
                {
                    s[ii++] = Vector.Substring(j, i - j).Trim();
                    j = i = i + 1;
                }
                if (ii >= N)
                    break;
            }
            if (ii == 2)
            {
                s[2] = Vector.Substring(j).Trim();
            }
            for (int i = 0; i < N; i++)
            {
                if (Double.TryParse(s[i], out V[i]) != true)
                    throw new System.ArgumentException();
            }
        }
        /// <summary>
        /// Конструктор, конструирующий вектор из строки указанного формата
        /// </summary>
        public Vector3d(object str)
            : this(str.ToString())
        {
        }


        /// <summary>
        /// Возвращает компоненты вектора
        /// </summary>
        public double this[int index]
        {
            get { return V[index]; }
        }

        /// <summary>
        /// Конструктор, конструирующий вектор из массива aV
        /// </summary>
        public Vector3d(double[] aV)
        {
            for (int i = 0; i < N; i++)
                V[i] = aV[i];
        }
        #endregion

        #region Methods

        /// <summary>
        /// Перегрузка функции для преобразования вектора в строку
        /// </summary>
        public override string ToString()
        {
            return ToString(new string[] {"e", "e", "e"});
        }
        public string ToString(string[] Format)
        {
            string res = "";
            for (int i = 0; i < N; i++)
                if (i != 2)
                    res += V[i].ToString(Format[i]) + "; ";
                else
                    res += V[i].ToString(Format[i]);
            return res;
        }

        #endregion
    }
}
