/*
 * An empty serializable type, held in CharacterClass.alignments.
 */
using System;

[Serializable]
public class Alignment {
}
