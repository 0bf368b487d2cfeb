/// <summary>Rich notification kinds; table rows name them by these strings.</summary>
public enum RichIOSNotificationType
{
	None,
	Inactive01,
	Inactive02,
	Inactive03,
	Inactive04,
	Inactive05,
	Inactive06,
}
