/*
 * Holds a three-component vector of doubles and converts it to and from semicolon-separated text;
 * the default text form uses exponential format, which the string constructor reads back.
 */
using System;
namespace XmlIOsystem {
    public sealed class Vector3 { // 3 dimensional Vector
        const int N = 3;                                   // dimension
        double[] V = new double[N];                        // Components Of the Vector
        public Vector3(double[] aV) {                      // constructor
            for (int i = 0; i < N; ++i) {
                // Reads the first three entries, so aV must have at least three.
                V[i] = aV[i];
            }
        }
        public Vector3(string Vector) { // parse vector
            string[] Element = new string[N];
            // L marks where the current component starts and j counts the components found.
            int L = 0, j = 0;
            for (int I = 0; I < Vector.Length; ++I) {
                if (Vector[I] == ';') {
                    Element[j++] = Vector.Substring(L, I - L).Trim();
                    L = (I = I + 1);
                }
                if (j >= N) break;
            }
            // After two semicolons the rest of the string is the third component, so "1; 2; 3"
            // gives "1", "2" and "3".
            if (j == N - 1) {
                Element[N - 1] = Vector.Substring(L).Trim();
            }
            for (int i = 0; i < N; ++i) {
                // Components left null by too few semicolons fail TryParse and raise
                // ArgumentException.
                if (!double.TryParse(Element[i], out V[i])) { throw new ArgumentException(); }
            }
        }
        public override string ToString() {
            return ToString(new string[] { "e", "e", "e", });
        }
        public string ToString(string[] Format) {
            string s = "";
            for (int i = 0; i < N; ++i) {
                // The "; " separator matches the semicolon the string constructor splits on.
                if (i != N - 1) {
                    s += V[i].ToString(Format[i]) + "; ";
                } else {
                    s += V[i].ToString(Format[i]);
                }
            }
            return s;
        }
    }
}
