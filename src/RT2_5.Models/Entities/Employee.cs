/*
 * Maps RT users, with an abstract base that holds a column descriptor for Employee.UserName.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IdeaBlade.Persistence;

namespace RT2_5.Models
{
    public abstract class EmployeeDataRow : Entity
    {
        /// <summary>
        /// Created once per process; it names the UserName property of Employee, the class that
        /// derives from this one.
        /// </summary>
        public static readonly EntityColumn UserNameEntityColumn =
            new EntityColumn(typeof(Employee), "UserName");
    }

    // An RT user.
    public class Employee : EmployeeDataRow
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long EmployeeId { get; set; }

        public string UserName { get; set; }
    }
}
