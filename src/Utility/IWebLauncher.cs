using Caliburn.Micro;

namespace HP.UIShell.Utility
{
    /// <summary>
    /// Opens websites in a browser and checks whether they can be reached; both calls report
    /// success as a bool, so check CanConnectToSite before LaunchSite.
    /// </summary>
    public interface IWebLauncher
    {		
		/// <summary>
		/// Launches the specified website in a new web browser
		/// </summary>
		/// <param name="url">URL of the website to launch</param>
		/// <returns>Whether the website was launched or not</returns>
	  	bool LaunchSite(string url);

		/// <summary>
		/// Checks to see if a connection can be made to the specified website
		/// </summary>
		/// <param name="url">URL of the website</param>
		/// <returns>Whether a connection was made to the website or not</returns>
	  	bool CanConnectToSite(string url);
    }
}
