namespace belreren.Themes
{
    public class White : Theme
    {
        public White()
        {
            Name = "White";
        }

        public static White Instance => new White();
    }
}
