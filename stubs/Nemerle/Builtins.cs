// Stand-in for part of the Nemerle runtime library (Nemerle.Builtins): the function classes and
// tuples that 004_CalcProcessor and 005_part use, with only the members they call.
namespace Nemerle.Builtins
{
    public abstract class Function<P0, P1, P2, P3, P4, R>
    {
        public abstract R apply(P0 p0, P1 p1, P2 p2, P3 p3, P4 p4);
    }

    public abstract class Function<P0, P1, P2, P3, P4, P5, R>
    {
        public abstract R apply(P0 p0, P1 p1, P2 p2, P3 p3, P4 p4, P5 p5);
    }

    public abstract class Function<P0, P1, P2, P3, P4, P5, P6, R>
    {
        public abstract R apply(P0 p0, P1 p1, P2 p2, P3 p3, P4 p4, P5 p5, P6 p6);
    }

    public sealed class Tuple<T0, T1>
    {
        public readonly T0 Field0;
        public readonly T1 Field1;

        public Tuple(T0 field0, T1 field1)
        {
            Field0 = field0;
            Field1 = field1;
        }
    }

    public sealed class Tuple<T0, T1, T2>
    {
        public readonly T0 Field0;
        public readonly T1 Field1;
        public readonly T2 Field2;

        public Tuple(T0 field0, T1 field1, T2 field2)
        {
            Field0 = field0;
            Field1 = field1;
            Field2 = field2;
        }
    }
}
