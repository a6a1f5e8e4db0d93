/*
 * Wraps a list of Transformer2 entries; the list stays null unless assigned.
 */
using System.Collections.Generic;

namespace WelmeVio
{
    public class CurrentTransformer
    {
        public List<Transformer2> transformers { get; set; }
    }
}
