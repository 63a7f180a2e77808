/*
 * Base for pooled objects, with a virtual cleanup hook and an overridable in-pool flag that starts
 * false.
 */
namespace Assets.External_Assets.Utils.pool.basic
{ 
    public abstract class PoolableItem
    {
        bool m_InPool = false;

        public virtual void Clean() { }

        public virtual bool InPool { get { return m_InPool; } set { m_InPool = value; } }
    }
}
