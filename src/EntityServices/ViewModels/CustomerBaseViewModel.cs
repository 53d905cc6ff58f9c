/*
 * Plain customer contact fields for binding; none of the setters calls NotifyPropertyChanged, so
 * setting them raises no change event.
 */
namespace EntityServices.ViewModels
{
    public class CustomerBaseViewModel : BaseViewModel
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string CustomerCompany { get; set; }

        public string Phone { get; set; }

        public string Email { get; set; }
    }
}
