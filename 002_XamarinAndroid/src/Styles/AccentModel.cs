/*
 * Describes one accent option: a title, a stored key, a hex colour and two style resource ids.
 */
namespace XamarinAndroid.Styles
{
    public class AccentModel
    {
        public AccentModel()
        {
        }

        public string Title { get; set; }
        public string Value { get; set; }
        public string Color { get; set; }
        public int ThemeMainActivity { get; set; }
        public int ThemeSecondActivity { get; set; }
    }
}
