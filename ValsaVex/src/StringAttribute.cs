/*
 * Stores a single string from its constructor and exposes it as a read-write Value for code that
 * reads the attribute by reflection.
 */
using System;

namespace ValsaVex
{
    /// <summary>
    /// Without AttributeUsage it may go on any target, once per element, and is inherited.
    /// </summary>
    public class StringAttribute : Attribute
    {
        private string value;

        /// <summary>
        /// Initializes a new instance of the <see cref="StringAttribute"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public StringAttribute(string value)
        {
            this.value = value;
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }
    }
}
