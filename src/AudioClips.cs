/*
 * Names the game's sound clips as static references taken from AudioManager's clip list by fixed
 * index. Every field is filled by a static initializer, so AudioManager.Instance must be reachable
 * when the class is first used. Boot's use of MUSIC is such a first use. Each field keeps whatever
 * GetClipAtIndex returned at that moment. The clips in the AudioManager list must stay in this
 * order: inserting a clip at index 3 would shift MUSIC and every later name onto the wrong sound.
 * Adding a clip means appending it at the end of that list and adding a field here with the next
 * index, 30.
 */
using UnityEngine;

using Core.Audio;
using Core.Utils;

public class AudioClips {

	/// <summary>
	/// Indices run from 0 to 29 without gaps, one per field, in declaration order.
	/// </summary>
	public static AudioClipReference BUTTON_POSITIVE   	= MonoSingleton<AudioManager>.Instance.GetClipAtIndex(0);
	public static AudioClipReference CLICK_IN  	        = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(1);
	public static AudioClipReference EXPLOSION    	    = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(2);
    public static AudioClipReference MUSIC              = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(3);
    public static AudioClipReference MENU_TOGGLE_ON     = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(4);
    public static AudioClipReference MENU_TOGGLE_OFF    = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(5);
    public static AudioClipReference AUDIO_REROLL_PRESSED = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(6);
    public static AudioClipReference AUDIO_BACK = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(7);
    public static AudioClipReference AUDIO_SELECT = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(8);
    public static AudioClipReference AUDIO_EQUIP_PRESSED = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(9);
    public static AudioClipReference AUDIO_NO_THANKS = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(10);
	public static AudioClipReference MENU_SELECT = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(11);
	public static AudioClipReference AUDIO_SFX_CONFIRM = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(12);
	public static AudioClipReference COINS_ADDED = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(13);
    public static AudioClipReference ENEMY_MISSILE = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(14);
    public static AudioClipReference SFX_EXPLOSION = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(15);
    public static AudioClipReference FLARES_ACTIVATED = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(16);
    public static AudioClipReference PLANET_SWAP = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(17);
    public static AudioClipReference ROCKET_NAVIGATION = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(18);
    public static AudioClipReference ROCKET_PURCHASE = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(19);
    public static AudioClipReference ROCKET_UPGRADE = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(20);
    public static AudioClipReference SHIELD_ACTIVATED = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(21);
    public static AudioClipReference MISSION_COMPLETE = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(22);
    public static AudioClipReference NAV_BACK = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(23);
    public static AudioClipReference NAV_FORWARD = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(24);
    public static AudioClipReference NEW_HIGH_SCORE = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(25);
    public static AudioClipReference NUKE = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(26);
    public static AudioClipReference SLOW_MOTION = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(27);
    public static AudioClipReference ROCKET_SELECTED = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(28);
    public static AudioClipReference AUDIO_SFX_NOT_NOW = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(29);
}
