using System;
using System.Collections.Generic;
using System.Linq;

namespace Gosbust
{
    /// <summary>
    /// Class that holds a Gosbust program and its runtime state.
    /// </summary>
    public class GosbustProgram : List<InstructionBase>
    {
        /// <summary>
        /// Each buffer kind has its own dictionary keyed by a single character, so A, A$, A? and A#
        /// are separate variables even though they share the key 'A'.
        /// </summary>
        private Dictionary<char, string[]> stringArrayBuffers = new Dictionary<char, string[]>();
        private Dictionary<char, bool[]> bitArrayBuffers = new Dictionary<char, bool[]>();
        private Dictionary<char, double[]> floatArrayBuffers = new Dictionary<char, double[]>();
        private Dictionary<char, int[]> intArrayBuffers = new Dictionary<char, int[]>();
        private Dictionary<char, string> stringBuffers = new Dictionary<char, string>();
        private Dictionary<char, bool> bitBuffers = new Dictionary<char, bool>();
        private Dictionary<char, double> floatBuffers = new Dictionary<char, double>();
        private Dictionary<char, int> intBuffers = new Dictionary<char, int>();
        private string baseDirectory;
        /// <summary>
        /// Procedure names are stored upper-cased, so lookups through GetIndexOfProcedure ignore
        /// case.
        /// </summary>
        private Dictionary<string, int> procedures = new Dictionary<string, int>();
        /// <summary>
        /// Holds instruction indexes to return to; PopCallstack yields -1 rather than throwing when
        /// this is empty.
        /// </summary>
        private Stack<int> callstack = new Stack<int>();

        /// <summary>
        /// Constructor for GosbustProgram.
        /// </summary>
        /// <param name="baseDirectory">String that sets the base directory for all I/O operations.</param>
        public GosbustProgram(string baseDirectory)
        {
            this.baseDirectory = baseDirectory;
        }

        /// <summary>
        /// Gets the base directory for filesystem operations.
        /// </summary>
        public string BaseDirectory
        {
            get { return baseDirectory; }
        }

        #region String buffers

        /// <summary>
        /// Returns true if a string buffer exists.
        /// </summary>
        public bool StringBufferExists(char buffer)
        {
            return stringBuffers.ContainsKey(buffer);
        }

        public string GetStringBuffer(char buffer)
        {
            return stringBuffers[buffer];
        }

        public void SetStringBuffer(char buffer, string value)
        {
            // A value wrapped in double quotes is stored without them: "\"abc\"" becomes "abc". A
            // lone quote character has length 1 and is stored as is. A null value throws here,
            // before anything is stored.
            if ((value.Length >= 2) && (value.StartsWith("\"")) && (value.EndsWith("\"")))
            {
                stringBuffers[buffer] = value.Substring(1, value.Length - 2);
            }
            else
            {
                stringBuffers[buffer] = value;
            }
        }

        public bool StringArrayBufferExists(char buffer)
        {
            return stringArrayBuffers.ContainsKey(buffer);
        }

        /// <summary>
        /// Returns the length an array buffer.
        /// Returns -1 if the array is not initialized.
        /// </summary>
        public int StringArrayBufferLength(char buffer)
        {
            // Callers can tell an uninitialized array from an empty one, since an empty array
            // returns 0 and a missing one returns -1.
            if (StringArrayBufferExists(buffer))
            {
                return GetStringArrayBuffer(buffer).Length;
            }
            return -1;
        }

        public string[] GetStringArrayBuffer(char buffer)
        {
            return stringArrayBuffers[buffer];
        }

        public void SetStringArrayBuffer(char buffer, string[] value)
        {
            stringArrayBuffers[buffer] = value;
        }

        /// <summary>
        /// Retrieves an element from a string array.
        /// </summary>
        public string GetStringArrayElement(char buffer, int index)
        {
            if (!StringArrayBufferExists(buffer))
            {
                throw new Exception("Array buffer does not exist.");
            }
            string[] array = GetStringArrayBuffer(buffer);
            if (index < 0 || array.Length <= index)
            {
                throw new Exception("Array index is out of bounds.");
            }
            // Elements of a newly allocated string array are null until assigned, so reads hand
            // back an empty string instead.
            if (array[index] == null)
            {
                return "";
            }
            else
            {
                return array[index];
            }
        }

        /// <summary>
        /// Sets an element within a string array.
        /// </summary>
        public void SetStringArrayBuffer(char buffer, int index, string value)
        {
            if (!StringArrayBufferExists(buffer))
            {
                throw new Exception("Array buffer does not exist.");
            }
            string[] array = GetStringArrayBuffer(buffer);
            if (index < 0 || array.Length <= index)
            {
                throw new Exception("Array index is out of bounds.");
            }
            // Writes go into the stored array itself, so every holder of the array reference sees
            // the change.
            array[index] = value;
        }

        #endregion

        #region Bool buffers

        public bool BitBufferExists(char buffer)
        {
            return bitBuffers.ContainsKey(buffer);
        }

        public bool GetBitBuffer(char buffer)
        {
            return bitBuffers[buffer];
        }

        public void SetBitBuffer(char buffer, bool value)
        {
            bitBuffers[buffer] = value;
        }

        public bool BitArrayBufferExists(char buffer)
        {
            return bitArrayBuffers.ContainsKey(buffer);
        }

        /// <summary>
        /// Returns the length an array buffer.
        /// Returns -1 if the array is not initialized.
        /// </summary>
        public int BitArrayBufferLength(char buffer)
        {
            if (BitArrayBufferExists(buffer))
            {
                return GetBitArrayBuffer(buffer).Length;
            }
            return -1;
        }

        public bool[] GetBitArrayBuffer(char buffer)
        {
            return bitArrayBuffers[buffer];
        }

        public void SetBitArrayBuffer(char buffer, bool[] value)
        {
            bitArrayBuffers[buffer] = value;
        }

        /// <summary>
        /// Retrieves an element from a bool array.
        /// </summary>
        public bool GetBitArrayElement(char buffer, int index)
        {
            if (!BitArrayBufferExists(buffer))
            {
                throw new Exception("Array buffer does not exist.");
            }
            bool[] array = GetBitArrayBuffer(buffer);
            if (index < 0 || array.Length <= index)
            {
                throw new Exception("Array index is out of bounds.");
            }

            return array[index];
        }

        /// <summary>
        /// Sets an element within a bool array.
        /// </summary>
        public void SetBitArrayBuffer(char buffer, int index, bool value)
        {
            if (!BitArrayBufferExists(buffer))
            {
                throw new Exception("Array buffer does not exist.");
            }
            bool[] array = GetBitArrayBuffer(buffer);
            if (index < 0 || array.Length <= index)
            {
                throw new Exception("Array index is out of bounds.");
            }
            array[index] = value;
        }

        #endregion

        #region Int buffers

        /// <summary>
        /// Returns true if an integer buffer exists.
        /// </summary>
        public bool IntBufferExists(char buffer)
        {
            return intBuffers.ContainsKey(buffer);
        }

        public int GetIntBuffer(char buffer)
        {
            return intBuffers[buffer];
        }

        public void SetIntBuffer(char buffer, int value)
        {
            intBuffers[buffer] = value;
        }

        public bool IntArrayBufferExists(char buffer)
        {
            return intArrayBuffers.ContainsKey(buffer);
        }

        /// <summary>
        /// Returns the length an array buffer.
        /// Returns -1 if the array is not initialized.
        /// </summary>
        public int IntArrayBufferLength(char buffer)
        {
            if (IntArrayBufferExists(buffer))
            {
                return GetIntArrayBuffer(buffer).Length;
            }
            return -1;
        }

        public int[] GetIntArrayBuffer(char buffer)
        {
            return intArrayBuffers[buffer];
        }

        public void SetIntArrayBuffer(char buffer, int[] value)
        {
            intArrayBuffers[buffer] = value;
        }

        /// <summary>
        /// Retrieves an element from an int array.
        /// </summary>
        public int GetIntArrayElement(char buffer, int index)
        {
            if (!IntArrayBufferExists(buffer))
            {
                throw new Exception("Array buffer does not exist.");
            }
            int[] array = GetIntArrayBuffer(buffer);
            if (index < 0 || array.Length <= index)
            {
                throw new Exception("Array index is out of bounds.");
            }

            return array[index];
        }

        /// <summary>
        /// Sets an element within an int array.
        /// </summary>
        public void SetIntArrayBuffer(char buffer, int index, int value)
        {
            if (!IntArrayBufferExists(buffer))
            {
                throw new Exception("Array buffer does not exist.");
            }
            int[] array = GetIntArrayBuffer(buffer);
            if (index < 0 || array.Length <= index)
            {
                throw new Exception("Array index is out of bounds.");
            }
            array[index] = value;
        }

        #endregion

        #region Float buffers

        /// <summary>
        /// Returns true if a float buffer exists.
        /// </summary>
        public bool FloatBufferExists(char buffer)
        {
            return floatBuffers.ContainsKey(buffer);
        }

        public double GetFloatBuffer(char buffer)
        {
            return floatBuffers[buffer];
        }

        public void SetFloatBuffer(char buffer, double value)
        {
            floatBuffers[buffer] = value;
        }

        public bool FloatArrayBufferExists(char buffer)
        {
            return floatArrayBuffers.ContainsKey(buffer);
        }

        /// <summary>
        /// Returns the length an array buffer.
        /// Returns -1 if the array is not initialized.
        /// </summary>
        public int FloatArrayBufferLength(char buffer)
        {
            if (FloatArrayBufferExists(buffer))
            {
                return GetFloatArrayBuffer(buffer).Length;
            }
            return -1;
        }

        public double[] GetFloatArrayBuffer(char buffer)
        {
            return floatArrayBuffers[buffer];
        }

        public void SetFloatArrayBuffer(char buffer, double[] value)
        {
            floatArrayBuffers[buffer] = value;
        }

        /// <summary>
        /// Retrieves an element from a float array.
        /// </summary>
        public double GetFloatArrayElement(char buffer, int index)
        {
            if (!FloatArrayBufferExists(buffer))
            {
                throw new Exception("Array buffer does not exist.");
            }
            double[] array = GetFloatArrayBuffer(buffer);
            if (index < 0 || array.Length <= index)
            {
                throw new Exception("Array index is out of bounds.");
            }

            return array[index];
        }

        /// <summary>
        /// Sets an element within a float array.
        /// </summary>
        public void SetFloatArrayBuffer(char buffer, int index, double value)
        {
            if (!FloatArrayBufferExists(buffer))
            {
                throw new Exception("Array buffer does not exist.");
            }
            double[] array = GetFloatArrayBuffer(buffer);
            if (index < 0 || array.Length <= index)
            {
                throw new Exception("Array index is out of bounds.");
            }
            array[index] = value;
        }

        #endregion

        /// <summary>
        /// Replaces the instructions of this program with those of another program instance and
        /// takes over its registered procedures. The buffers of this program are kept.
        /// </summary>
        public void MergeProgramKeepState(GosbustProgram other_program)
        {
            // The instruction list is replaced wholesale, but the buffer dictionaries and the
            // callstack are left untouched, so variables survive the merge.
            Clear();
            foreach (var i in other_program)
            {
                Add(i);
            }

            // Remember to restore any procedures that were defined before the re-parsing of the code happened.
            this.procedures = other_program.procedures;
        }

        public List<InstructionBase> GetProcedures()
        {
            List<InstructionBase> procs = new List<InstructionBase>();
            foreach (var i in this)
            {
                if (i is Proc)
                {
                    procs.Add(i);
                }
            }
            return procs;
        }

        public List<JumpInstruction> GetJumps()
        {
            List<JumpInstruction> jmps = new List<JumpInstruction>();
            foreach (var i in this)
            {
                if (i is JumpInstruction)
                {
                    jmps.Add((JumpInstruction)i);
                }
            }
            return jmps;
        }

        /// <summary>
        /// Counts how many times a procedure is defined in this program.
        /// </summary>
        public int ProcCount(string procName)
        {
            int ret = 0;
            foreach (var i in this)
            {
                if (i is Proc)
                {
                    // The comparison ignores case, matching how procedure names are upper-cased
                    // when registered.
                    if (string.Compare(((Proc)i).ProcName, procName, true) == 0)
                    {
                        ret++;
                    }
                }
            }
            return ret;
        } 

        /// <summary>
        /// Registers the index of a procedure. This is done by the Run command.
        /// </summary>
        /// <param name="ProcName"></param>
        /// <param name="Index"></param>
        public void SetIndexOfProcedure(string ProcName, int Index)
        {
            // Dictionary.Add throws ArgumentException if the same name, in any letter case, is
            // registered twice.
            procedures.Add(ProcName.ToUpper(), Index);
        }

        /// <summary>
        /// Returns the index of a procedure, or NotFound.
        /// </summary>
        /// <param name="ProcName">The name of the procedure that is registered with SetIndexOfProcedure.</param>
        /// <param name="NotFound">A default value if the procedure name is not registered.</param>
        public int GetIndexOfProcedure(string ProcName, int NotFound)
        {
            int ret;
            // The name is upper-cased before lookup to match the form stored by
            // SetIndexOfProcedure.
            if (!procedures.TryGetValue(ProcName.ToUpper(), out ret))
            {
                return NotFound;
            }
            return ret;
        }

        /// <summary>
        /// Pushes the index from where the procedure was called to the callstack.
        /// </summary>
        /// <param name="Index"></param>
        public void PushCallstack(int Index)
        {
            callstack.Push(Index);
        }

        /// <summary>
        /// Returns the size of the callstack. Used by the RTRN command.
        /// </summary>
        public int CallstackSize
        {
            get { return this.callstack.Count; }
        }

        /// <summary>
        /// Returns the last index from the callstack, or -1 if the stack was empty.
        /// </summary>
        public int PopCallstack()
        {
            if (callstack.Count > 0)
            {
                return callstack.Pop();
            }
            else
            {
                return -1;
            }
        }
    }
}
