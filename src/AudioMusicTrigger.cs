/*
 * Component with no members; adding it to an object does nothing by itself.
 */
using UnityEngine;

public class AudioMusicTrigger : MonoBehaviour {
}
