namespace Gosbust
{
    public abstract class JumpInstruction : InstructionBase
    {
        public string JumpFlag { get; set; }
        public string ProcName { get; set; }
        public bool JumpFlagValue { get; set; }
        
        public JumpInstruction(int instructionIndex, string jumpFlag, string procName) : base(instructionIndex)
        {
            this.JumpFlag = jumpFlag;
            this.ProcName = procName;

            // Starts false so no jump is taken until Execute has evaluated the flag.
            this.JumpFlagValue = false;
        }

        /// <summary>
        /// Asserts that the bit buffer is A? to Z? and that the procedure
        /// is not an empty string.
        /// </summary>
        public override bool IsOk()
        {
            // Either variable name or true/false
            if (!CheckBitBufferName(JumpFlag) && !CheckBitValue(JumpFlag))
            {
                this.errorMessage = "Bit buffer names are A? to Z?.";
                return false;
            }
            if (string.IsNullOrEmpty(ProcName))
            {
                this.errorMessage = "All procedures must have a name.";
                return false;
            }
            return true;
        }

        public override bool Execute(GosbustProgram p)
        {
            bool value = false;

            // this evaluates a constant as well as a variable
            var ret = this.ExtractBitValueFromBitBufferOrConstant(
                p, this.JumpFlag[0], out value);

            // Execute only records the flag; acting on JumpFlagValue is left to the caller.
            this.JumpFlagValue = value;

            return ret;
        }

        public override string Arguments
        {
            get { return string.Format("{0} {1}", this.JumpFlag, this.AddQuotesIfNeeded(this.ProcName)); }
        }

        public override string GetCategory()
        {
            return "Flow control";
        }
    }
}
