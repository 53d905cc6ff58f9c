namespace EntityServices.Models
{
    // A language pack for one form of the program.
    public class Form
    {
        public string Name { get; set; }
    }
}
