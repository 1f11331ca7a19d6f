/*
 * Holds one module's output for one grid cell: the generator fills the untyped data slot, readers
 * cast it back with GetDataAs, and hashing and the environment come from the owning module.
 */
namespace LayeredPCG
{
    public sealed class ModuleData
    {
        private readonly Module module;
        public readonly int x;
        public readonly int y;
        public object data;

        public ModuleData(Module module, int x, int y)
        {
            this.module = module;
            this.x = x;
            this.y = y;
        }

        public T GetDataAs<T>()
        {
            // Throws InvalidCastException when the stored value has another type.
            return (T)data;
        }

        public HashFunction hashFunction
        {
            get
            {
                return module.GetHashFunction(x, y);
            }
        }
        public HashFunction GetCombinedHashFunction(int x1, int y1, int x2, int y2)
        {
            return module.GetHashFunction(x1 + x2, y1 + y2);
        }

        public Environment environment
        {
            get
            {
                return module.environment;
            }
        }
    }
}
