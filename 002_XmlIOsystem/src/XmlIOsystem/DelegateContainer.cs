/*
 * Declares a two-double delegate and an abstract container whose subclasses return numbered
 * FuncsStruct entries.
 */
using System;
using System.Collections.Generic;

namespace XmlIOsystem
{
	public delegate Double CalclulatorFunction(double x, double L);

	public abstract class DelegateContainer
	{
		public Dictionary<int, FuncsStruct> Container = null;
		public abstract Dictionary<int, FuncsStruct> GetFunctions();
	}
}
