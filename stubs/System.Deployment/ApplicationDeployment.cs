// Stand-in for ClickOnce System.Deployment.Application (Mono's System.Deployment.dll holds no types): this program is never network deployed here.
using System;
using System.ComponentModel;

namespace System.Deployment.Application
{
    public class ApplicationDeployment
    {
        private ApplicationDeployment()
        {
        }

        public static bool IsNetworkDeployed => false;

        public static ApplicationDeployment CurrentDeployment =>
            throw new InvalidDeploymentException("Application identity is not set.");

        public string UpdatedApplicationFullName => string.Empty;
        public Version CurrentVersion => null;
        public Uri UpdateLocation => null;

        public event DeploymentProgressChangedEventHandler UpdateProgressChanged;
        public event AsyncCompletedEventHandler UpdateCompleted;

        public UpdateCheckInfo CheckForDetailedUpdate() =>
            throw new InvalidDeploymentException("Application identity is not set.");

        public void UpdateAsync() =>
            throw new InvalidDeploymentException("Application identity is not set.");

        /// <summary>
        /// Does nothing, and this stub never raises UpdateProgressChanged or UpdateCompleted, which
        /// the ClickOnce class raises during an update.
        /// </summary>
        public void UpdateAsyncCancel()
        {
        }
    }

    public class UpdateCheckInfo
    {
        public bool UpdateAvailable { get; }
        public Version AvailableVersion { get; }
    }

    public delegate void DeploymentProgressChangedEventHandler(object sender, DeploymentProgressChangedEventArgs e);

    public class DeploymentProgressChangedEventArgs : ProgressChangedEventArgs
    {
        public DeploymentProgressChangedEventArgs(int progressPercentage, long bytesCompleted, long bytesTotal)
            : base(progressPercentage, null)
        {
            BytesCompleted = bytesCompleted;
            BytesTotal = bytesTotal;
        }

        public long BytesTotal { get; }
        public long BytesCompleted { get; }
    }

    public class DeploymentException : SystemException
    {
        public DeploymentException(string message) : base(message)
        {
        }
    }

    public class DeploymentDownloadException : DeploymentException
    {
        public DeploymentDownloadException(string message) : base(message)
        {
        }
    }

    public class InvalidDeploymentException : DeploymentException
    {
        public InvalidDeploymentException(string message) : base(message)
        {
        }
    }

    public class TrustNotGrantedException : DeploymentException
    {
        public TrustNotGrantedException(string message) : base(message)
        {
        }
    }
}
