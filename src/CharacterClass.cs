/*
 * Serializable class whose static all and alignments start empty.
 */
using System;

[Serializable]
public class CharacterClass {
	public static CharacterClass[] all = new CharacterClass[0];
	public Alignment[] alignments = new Alignment[0];
}
