/// <summary>
/// Four states: idle, walking, jumping and climbing.
/// </summary>
public enum CharacterState {
	Idle, Walking, Jumping, Climbing,
}
