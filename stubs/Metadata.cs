// Stand-in for the platform's metadata model and engines: an engine loads the metadata assemblies
// it is given and hands out one instance of each root metadata class in them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VALRELIO.Runtime.Metadata;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model;

namespace VALRELIO.Runtime.Metadata
{
    public delegate void MetadataObjectVisitor(IRootMetadataObject obj, ref bool cancel);
}

namespace VALRELIO.Runtime.Metadata.Model
{
    public interface IRootMetadataObject
    {
        string FullName { get; }
    }
}

namespace VALRELIO.Runtime.Metadata.Engine
{
    public interface IMetadataEngine
    {
        void VisitObjects(MetadataObjectVisitor visitor);
    }
}

namespace VALRELIO.Studio.Metadata.Engine
{
    public interface IMetadataDesigntimeEngine : IMetadataEngine
    {
        void AddRefAssembly(string path);
    }

    public static class MetadataDesigntimeEngineFactory
    {
        public static IMetadataDesigntimeEngine GetEngine()
        {
            return new MetadataDesigntimeEngine();
        }

        private class MetadataDesigntimeEngine : IMetadataDesigntimeEngine
        {
            private readonly List<Assembly> _assemblies = new List<Assembly>();

            public void AddRefAssembly(string path)
            {
                _assemblies.Add(Assembly.LoadFrom(path));
            }

            public void VisitObjects(MetadataObjectVisitor visitor)
            {
                var cancel = false;
                var types = _assemblies.SelectMany(a => a.GetExportedTypes())
                    .Where(t => t.IsClass && !t.IsAbstract && typeof(IRootMetadataObject).IsAssignableFrom(t));
                foreach (var type in types)
                {
                    visitor((IRootMetadataObject)Activator.CreateInstance(type), ref cancel);
                    if (cancel)
                        return;
                }
            }
        }
    }
}
