/*
 * Carries a value change to ValueChangedEventHandler listeners: the calling function's name, the
 * old and new values and the property name. All of these are public fields filled by the
 * constructor.
 */
using System;

namespace RenviLix
{
    public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs e);

    public class ValueChangedEventArgs : EventArgs
    {
        public string calledFunctionName;
        public object oldValue;
        public object newValue;
        public string propertyName;

        public ValueChangedEventArgs(string calledFunctionName, object oldValue, object newValue, string propertyName)
        {
            this.calledFunctionName = calledFunctionName;
            this.oldValue = oldValue;
            this.newValue = newValue;
            this.propertyName = propertyName;
        }
    }
}
