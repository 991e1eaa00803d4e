// Stand-in for part of the Nemerle runtime library (Nemerle.Core): the immutable list and the
// option that Map.Find returns, with only the members the project calls.
using System;

namespace Nemerle.Core
{
    public abstract class list<T>
    {
        public sealed class Cons : list<T>
        {
            public readonly T head;
            public readonly list<T> tail;

            public Cons(T head, list<T> tail)
            {
                this.head = head;
                this.tail = tail;
            }
        }

        public sealed class Nil : list<T>
        {
            public static readonly Nil _N_constant_object = new Nil();

            private Nil()
            {
            }
        }
    }

    public sealed class option<T>
    {
        private readonly bool some;
        private readonly T value;

        public option(bool some, T value)
        {
            this.some = some;
            this.value = value;
        }

        public T Value
        {
            get
            {
                if (!some) throw new InvalidOperationException("option has no value");
                return value;
            }
        }
    }
}
