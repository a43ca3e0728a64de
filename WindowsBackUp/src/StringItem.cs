using System;

internal sealed class StringItem : ValueWrapper
{
    private string text;

    public string GetText()
    {
        return text;
    }

    public void SetText(string value)
    {
        text = value;
    }

    public override object GetValue()
    {
        return GetText();
    }

    public override void SetValue(object o)
    {
        SetText((string)o);
    }

    /// <summary>
    /// The runtime type is copied before the switch, so it changes even when an unsupported kind
    /// throws. Returns this so calls can be chained.
    /// </summary>
    public override ValueWrapper Combine(ValueWrapper qe)
    {
        SetRuntimeType(qe.GetRuntimeType());
        var typeCode = qe.GetKind();
        switch (typeCode)
        {
            case PropertyType.PropertyString:
                SetText((string)((AngleSetting)qe).ajy());
                break;
            case PropertyType.IconText:
                SetText(((StringItem)qe).GetText());
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return this;
    }

    /// <summary>
    /// The copy carries both the text and the runtime type.
    /// </summary>
    public override ValueWrapper Clone()
    {
        StringItem c = new StringItem();
        c.SetText(this.text);
        c.SetRuntimeType(GetRuntimeType());
        return c;
    }
}
