// Stand-in for Unity: UnityEngine.Networking.UnityWebRequestMultimedia (a GET whose body becomes an AudioClip).
namespace UnityEngine.Networking
{
    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) =>
            new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAudioClip(uri, audioType) };
    }
}
