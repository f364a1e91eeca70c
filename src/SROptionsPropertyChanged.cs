/// <summary>
/// Raised by SROptions when one of its options changes.
/// </summary>
public delegate void SROptionsPropertyChanged(object sender, string propertyName);
