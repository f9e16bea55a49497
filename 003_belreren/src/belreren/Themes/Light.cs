namespace belreren.Themes
{
    public class Light : Theme
    {
        public Light()
        {
            Name = "Light";
        }

        public static Light Instance => new Light();
    }
}
