using System.Threading;

namespace i2.Notebook.NuGraphJ.Computations
{
    /// <summary>
    /// Lets a long computation be stopped from outside. None is never cancelled.
    /// </summary>
    public struct NgCancellationToken
    {
        private readonly CancellationToken      mToken;

        public NgCancellationToken(CancellationToken token)
        {
            mToken = token;
        }

        public static NgCancellationToken None
        {
            get { return new NgCancellationToken(CancellationToken.None); }
        }

        public bool IsCancellationRequested
        {
            get { return mToken.IsCancellationRequested; }
        }

        internal CancellationToken Token
        {
            get { return mToken; }
        }
    }
}
