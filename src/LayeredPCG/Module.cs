namespace LayeredPCG
{
    public sealed class Module
    {
        public delegate void GenerateData(ModuleData moduleData);
        public Environment environment;
        public string name;
        public GenerateData generateDataFunction;

        public Module(string _name, GenerateData _generateDataFunction)
        {
            name = _name;
            generateDataFunction = _generateDataFunction;
        }

        /// <summary>
        /// The seed depends only on the cell and the module name, so a cell always gets the same
        /// values within a run and layers with different names get different ones.
        /// </summary>
        public HashFunction GetHashFunction(int x, int y)
        {
            int hashCode = 17;
            hashCode = hashCode * 31 + name.GetHashCode();
            // xxHash mixes the cell in, where a plain sum gives (x + 1, y - 31) the seed of (x, y).
            return new XXHash((int)new XXHash(hashCode).GetHash(x, y));
        }
    }
}
