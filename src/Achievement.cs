using System;

/// <summary>
/// One achievement of the achievements back end; the Achievement* types are its kinds.
/// </summary>
[Serializable]
public class Achievement
{
    public string id;
}
