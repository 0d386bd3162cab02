namespace BelneLia.Hydraulics.PropertyUtilities
{
    /// <summary>
    /// A value that may be empty (unknown).
    /// </summary>
    public interface IRealValue
    {
        /// <summary>The value; FEMPTY when unknown.</summary>
        double Value { get; set; }
        /// <summary>True when the value is empty.</summary>
        bool IsUnknown { get; }
        /// <summary>Copies the value of another.</summary>
        void AssignFrom(IRealValue source);
        /// <summary>Empties the value.</summary>
        void Erase();
    }

    /// <summary>
    /// A real value that is empty until set.
    /// </summary>
    public class RealValue : IRealValue
    {
        /// <summary>The value that marks an empty real.</summary>
        public static readonly double FEMPTY = -32767.0;
        /// <summary>The value that marks an empty integer.</summary>
        public static readonly int FEMPTYINT = -32767;

        /// <summary>Creates an empty value.</summary>
        public RealValue()
        {
            Value = FEMPTY;
        }

        /// <summary>Creates a known value.</summary>
        public RealValue(double value)
        {
            Value = value;
        }

        /// <summary>The value; FEMPTY when unknown.</summary>
        public double Value { get; set; }

        /// <summary>True when the value is empty.</summary>
        public bool IsUnknown
        {
            get { return Value == FEMPTY; }
        }

        /// <summary>Copies the value of another.</summary>
        public void AssignFrom(IRealValue source)
        {
            Value = source.Value;
        }

        /// <summary>Empties the value.</summary>
        public void Erase()
        {
            Value = FEMPTY;
        }
    }
}
