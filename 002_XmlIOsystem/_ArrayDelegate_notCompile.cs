namespace Functions
{
    using System.Collections.Generic;
    using XmlIOsystem;

    public class ArrayDelegate : DelegateContainer
    {
        public override Dictionary<int, FuncsStruct> GetFunctions()
        {
            Container = new Dictionary<int, FuncsStruct>();
%AddListCode%
            return Container;
        }
    }
}
