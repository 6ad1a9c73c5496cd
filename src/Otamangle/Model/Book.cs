using System;
using System.Linq;
using Otamangle.Interfaces;

namespace Otamangle.Model
{
    /// <summary>
    /// Describes a book that will be translated from source items into an output format.
    /// </summary>
    public class Book
    {
        /// <summary>
        /// Gets the name of the book.
        /// </summary>
        public String Name { get; private set; }
        /// <summary>
        /// Gets the pages of the book.
        /// </summary>
        public ISourceItem[] Items { get; private set; }

        /// <summary>
        /// Creates a new book.
        /// </summary>
        /// <param name="name">The name of the book.</param>
        /// <param name="items">The source items which are the pages of the book.</param>
        public Book(String name, ISourceItem[] items)
        {
            // The array is kept as passed, not copied; ToString needs it to be non-null.
            Name = name;
            Items = items;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // For example, "Vol 1 (24 pages)". Each source item counts as one page.
            return Name + " (" + Items.Length + " pages)";
        }
    }
}
