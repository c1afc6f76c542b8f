/*
 * Base for objects that report assignments: SetValue stores the value and raises PropertyChanged
 * with the sender, name, old value and new value, boxed as object.
 */
using System;

public class PropertyChanger
{
    public event Action<object, string, object, object> PropertyChanged;

    protected void SetValue<T>(ref T field, T value, string propertyName)
    {
        object oldValue = field;
        object newValue = value;
        field = value;
        // Raised on every call, even when the value is unchanged.
        OnPropertyChanged(propertyName, oldValue, newValue);
    }

    private void OnPropertyChanged(string propertyName, object oldValue, object newValue)
    {
        if (PropertyChanged != null)
            PropertyChanged(this, propertyName, oldValue, newValue);
    }
}
