/*
 * Compares a MethParameter's value with another parameter's, and routes the typed Equals and
 * SetValidation to the parameter's IMethParameter implementation.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    /// <summary>
    /// The value comparison of MethParameter; derived classes with other values override it.
    /// </summary>
    public partial class MethParameter<T>
    {
        /// <summary>
        /// Another parameter that is not an IMethParameter&lt;T&gt; is never equal; a null value
        /// matches only a null value, and any other value uses its own Equals.
        /// </summary>
        protected virtual bool VEqualValues(IMethParameter source)
        {
            IMethParameter<T> other = source as IMethParameter<T>;
            if (other == null)
            {
                return false;
            }
            if (m_value == null)
            {
                return other.Value == null;
            }
            return m_value.Equals(other.Value);
        }

        bool IMethParameter<T>.Equals(IMethParameter<T> source)
        {
            return ((IMethParameter)this).Equals(source);
        }

        protected void SetValidation(bool validationState, string validationMessage)
        {
            ((IMethParameter)this).SetValidation(validationState, validationMessage);
        }
    }
}
