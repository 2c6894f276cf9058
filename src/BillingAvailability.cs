/// <summary>
/// Three states: unknown, available and unavailable.
/// </summary>
public enum BillingAvailability {
	Unknown, Available, Unavailable,
}
