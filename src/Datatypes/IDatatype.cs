/*
 * Declares the source value kinds and buffer kinds, and the interface each operand type exposes:
 * its kinds, its source text, and whether it exists at run time.
 */
using System;

namespace Gosbust.Datatypes
{
    public enum Datatypes { Unknown, String, Integer, Float, Bit };
    public enum BufferTypes { Unknown, Buffer, Constant, VectorSingleElement, VectorAllElements }

    public interface IDatatype
	{
		Datatypes SourceDatatype { get; }
        BufferTypes SourceBufferType { get; }

        bool RuntimeExists(GosbustProgram p);
        
        string SourceCode { get; }
        
    }
}
