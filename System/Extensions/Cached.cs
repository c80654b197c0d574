using System;
using System.Diagnostics.Extensions;

namespace System.Extensions
{
    /// <summary>
    /// A struct that lets you define an update function to keep a value up to date without frequent checks or knowing when to dirty
    /// <para>
    /// Check the docs for ramificaction.
    /// </para>
    /// </summary>
    public struct Cached<T>
    {
        /// <summary>
        /// A default instance has a null update and dirty false, so Value returns default(T)
        /// without calling update.
        /// </summary>
        private bool dirty;
        private Func<T> update;
        private T value;

        /// <summary>
        /// A struct that lets you define an update function to keep a value up to date without frequent checks or knowing when to dirty
        /// <para>
        /// Check the docs for ramificaction.
        /// </para>
        /// </summary>
        public Cached(Func<T> update) { dirty = false; value = default(T); Assert.IsNotNull(update, nameof(update)); this.update = update; Invalidate(); }

        /// <summary>
        /// A struct that lets you define an update function to keep a value up to date without frequent checks or knowing when to dirty
        /// <para>
        /// Check the docs for ramificaction.
        /// </para>
        /// </summary>
        public Cached(T initialValue, Func<T> update) { Assert.IsNotNull(update, nameof(update)); this.update = update; value = initialValue; dirty = false; }

        /// <summary>
        /// Invalidates the cached value causing it to be updated on the next time it is accessed. 
        /// <para>
        /// Check the docs for ramificaction.
        /// </para>
        /// </summary>
        public void Invalidate() { dirty = true; }

        /// <summary>
        /// Value accessor.
        /// <para>
        /// Check the docs for ramificaction.
        /// </para>
        /// </summary>
        public T Value { get { if (dirty) { value = update(); dirty = false; } return value; } }

        /// <summary>
        /// True when it not dirty.
        /// <para>
        /// Check the docs for ramificaction.
        /// </para>
        /// </summary>
        public bool IsValid { get { return !dirty; } }

        /// <summary>
        /// Implicit Cast operator to Value.
        /// <para>
        /// Check the docs for ramificaction.
        /// </para>
        /// </summary>
        public static implicit operator T(Cached<T> cached) { return cached.Value; }
    }





    /// <summary>
    /// A struct that lets you define an update function with a parameter keep a value up to date without frequent checks or knowing when to dirty
    /// <para>
    /// Check the docs for ramificaction.
    /// </para>
    /// </summary>
    public struct Cached<T, TParameter>
    {
        /// <summary>
        /// Copying this struct copies the dirty flag, value and parameter; each copy then refreshes
        /// on its own.
        /// </summary>
        private bool dirty;
        private T value;
        private TParameter parameter;
        private Func<TParameter, T> update;

        /// <summary>
        /// Instantiate a new instance, does not invoke the update function on instantiation.
        /// <para>
        /// Check the docs for ramificaction.
        /// </para>
        /// </summary>
        public Cached(TParameter parameter, Func<TParameter, T> update) { dirty = false; value = default(T); Assert.IsNotNull(update, nameof(update)); this.parameter = parameter; this.update = update; Invalidate(); }

        /// <summary>
        /// Instantiate a new instance, does not invoke the update function on instantiation.
        /// <para>
        /// Check the docs for ramificaction.
        /// </para>
        /// </summary>
        public Cached(T initialValue, TParameter parameter, Func<TParameter, T> update) { Assert.IsNotNull(update, nameof(update)); this.parameter = parameter; value = initialValue; this.update = update; dirty = false; }

        /// <summary>
        /// Set dirty to true causing the update function to be invoked on next accessor.
        /// <para>
        /// Check the docs for ramificaction.
        /// </para>
        /// </summary>
        public void Invalidate() { dirty = true; }

        /// <summary>
        /// Invalidate and set the new parameter without invoking the update function.
        /// <para>
        /// Check the docs for ramificaction.
        /// </para>
        /// </summary>
        public void Invalidate(TParameter parameter) { this.parameter = parameter; dirty = true; }

        /// <summary>
        /// Clean accessor, by default it will be Invalidate()
        /// <para>
        /// Check the docs for ramificaction.
        /// </para>
        /// </summary>
        public TParameter Parameter { get { return parameter; } set { Invalidate(value); } }

        /// <summary>
        /// Value accessor.
        /// <para>
        /// Check the docs for ramificaction.
        /// </para>
        /// </summary>
        public T Value { get { if (dirty) { value = update(parameter); dirty = false; } return value; } }

        /// <summary>
        /// Implicit Cast operator.
        /// <para>
        /// Check the docs for ramificaction.
        /// </para>
        /// </summary>
        public static implicit operator T(Cached<T, TParameter> value) { return value.Value; }
    }
}
