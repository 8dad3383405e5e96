/*
 * Stores content of type T under integer keys, with load and save against a named file.
 */
namespace RawResources.Repositories;

public interface IRawContentRepository<T>
{
    public T GetContent(int key);

    public void RemoveContent(int key);

    public IEnumerable<int> GetKeys();

    public IEnumerable<T> GetAllContent();

    public void AddContent(T content);

    public void Load(string filename);

    public void Save(string filename);
}
