/*
 * InvGroup service with only the inherited helpers; callers pass their own query to ToEntityList.
 */
using RT2_5.Models;

namespace EntityServices.Services
{
    public class InvGroupService : BaseEntityService<InvGroup>
    {
    }
}
