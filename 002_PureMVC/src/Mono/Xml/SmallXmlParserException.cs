using System;
using System.Runtime.CompilerServices;

namespace Mono.Xml {
	/// <summary>
	///  Wraps exceptions thrown when attempting to parse a bad (non-well-formed) XML document.
	/// </summary>
	class SmallXmlParserException : SystemException {
		/// <summary>
		/// Line in Xml where the exception occurred
		/// </summary>
		private int line;
		
		/// <summary>
		/// Column in Xml where the exception occurred
		/// </summary>
		private int column;
		
		/// <summary>
		/// Accessor, property, etc. to Line
		/// </summary>
		public int Line  { [MethodImpl(MethodImplOptions.NoInlining)] get { return line; } }
		
		/// <summary>
		/// Accessor, property, etc. to Column
		/// </summary>
		public int Column  { [MethodImpl(MethodImplOptions.NoInlining)] get { return column; } }

	}
}
