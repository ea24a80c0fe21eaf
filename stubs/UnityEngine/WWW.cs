// Stand-in for the Unity engine's WWW web request (no network: answered at once, in process, by GameBackend).
namespace UnityEngine
{
    public class WWW
    {
        public string url { get; private set; }
        /// <summary>The answer's body ("" on error).</summary>
        public string text { get; private set; }
        /// <summary>Null on success, else what went wrong.</summary>
        public string error { get; private set; }
        /// <summary>True from construction: the answer is in at once.</summary>
        public bool isDone { get; private set; }

        public WWW(string url)
        {
            this.url = url;
            string answer;
            string problem;
            GameBackend.Handle(url, out answer, out problem);
            text = answer ?? "";
            error = problem;
            isDone = true;
        }
    }
}
