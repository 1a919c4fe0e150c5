/*
 * Integer channel IDs for AudioManager.Play; boot plays music on CHANNEL_MUSIC.
 */
using UnityEngine;

public class AudioChannels {

	public const int CHANNEL_ONESHOT	= -1;
	public const int CHANNEL_MASTER		= 0;
	public const int CHANNEL_MUSIC		= 1;
	public const int CHANNEL_SFX		= 2;
	public const int CHANNEL_SLOWDOWNSFX = 3;
}
