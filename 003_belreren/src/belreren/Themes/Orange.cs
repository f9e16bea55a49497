namespace belreren.Themes
{
    public class Orange : Theme
    {
        public Orange()
        {
            Name = "Orange";
        }

        public static Orange Instance => new Orange();
    }
}
