/*
 * Persistence contract in which every operation acts on one BPersistentObject passed by the
 * caller; three return nothing, one returns a bool and one an int.
 */
namespace com.tortatra.sync.client.engine.engineclient
{
    public interface IPersistenceManager
    {
        void load(BPersistentObject a_PersistentObject);

        void save(BPersistentObject a_PersistentObject);

        void clean(BPersistentObject a_PersistentObject);

        bool alreadyExist(BPersistentObject a_PersistentObject);

        int getSize(BPersistentObject a_PersistentObject);
    }
}
