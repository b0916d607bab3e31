/*
 * Gives entities four virtual create, modify and remove hooks that do nothing unless a subclass
 * overrides them.
 */
namespace MiveNex.Entity
{
    public class BaseEntity
    {
        public virtual void Create()
        {

        }
        public virtual void CreateApp()
        {
             
        }

        public virtual void Modify(string keyValue)
        {

        }
 
        public virtual void Remove(string keyValue)
        {

        }
    }
}
