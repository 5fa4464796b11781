// Stand-in for the DarkTonic.MasterAudio namespace: the scripts only name it in using lines, and an
// empty namespace in another assembly does not exist for the compiler, so it holds one empty class.
namespace DarkTonic.MasterAudio
{
	public class MasterAudioStandIn { }
}
