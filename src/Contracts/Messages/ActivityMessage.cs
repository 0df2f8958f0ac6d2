namespace Contracts.Messages
{
    /// <summary>
    /// Asks the shell to do something for a view, such as opening a website.
    /// </summary>
    public class ActivityMessage
    {
        public ActivityMessage(Activity currentActivity, string activityData)
        {
            CurrentActivity = currentActivity;
            ActivityData = activityData;
        }

        public Activity CurrentActivity { get; private set; }
        public string ActivityData { get; private set; }
    }
}
