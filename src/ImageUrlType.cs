/// <summary>
/// PlayerImageUrl turns non-Custom names into Gravatar default styles.
/// </summary>
public enum ImageUrlType {
	Custom, GravatarOrWavatar, Identicon, MonsterID, Wavatar, Retro,
}
