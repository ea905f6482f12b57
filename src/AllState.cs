using System.Collections.Generic;

/// <summary>
/// A config file (.VR0): the value of every setting control of every panel, for both sources.
/// </summary>
public class AllState
{
    public List<Setting> Settings = new List<Setting>();
}

/// <summary>
/// One control's value, found again by its panel's type, its Name and its source (Tag).
/// </summary>
public class Setting
{
    public string Panel;
    public string Name;
    public int Source;
    public string Value;
}
