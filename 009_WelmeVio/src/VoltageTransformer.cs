/*
 * Wraps a list of Transformer3 entries, null until assigned.
 */
using System.Collections.Generic;

namespace WelmeVio
{
    public class VoltageTransformer
    {
        public List<Transformer3> transformers { get; set; }
    }
}
