/*
 * Lazily computed values: an update delegate fills the value on the first read after Invalidate,
 * and the result is reused until the next Invalidate. The two-type form also stores the argument
 * for the delegate, and setting that argument forces a recompute. Because these are structs, each
 * copy keeps its own flag and value.
 */
using System;
using System.Diagnostics.Extensions;

namespace System.Extensions
{
    public struct Cached<T>
	{
		bool dirty;
		Func<T> update;
		T value;

		public Cached(Func<T> update)
		{
            // A struct constructor must assign every field before it may call an instance method
            // such as Invalidate.
            dirty = false;
            value = default(T);

			Assert.IsNotNull(update, nameof(update));
			this.update = update;
			Invalidate();
		}

		public Cached(T initialValue, Func<T> update)
		{
			Assert.IsNotNull(update, nameof(update));
			this.update = update;
			value = initialValue;
			dirty = false;
		}

		public void Invalidate()
		{
			dirty = true;
		}

		public T Value
		{
			get
			{
				if (dirty)
				{
					value = update();
					dirty = false;
				}

				return value;
			}
		}

		public bool IsValid => !dirty;

		/// <summary>
		/// The operator receives a copy, so a value computed through it is not stored back in the
		/// caller's variable.
		/// </summary>
		public static implicit operator T(Cached<T> cached) => cached.Value;
	}

	public struct Cached<T, TParameter>
	{
		bool dirty;
		T value;
		TParameter parameter;
		Func<TParameter, T> update;

		public Cached(TParameter parameter, Func<TParameter, T> update)
		{
            dirty = false;
            value = default(T);
			Assert.IsNotNull(update, nameof(update));
			this.parameter = parameter;
			this.update = update;

			Invalidate();
		}

		public Cached(T initialValue, TParameter parameter, Func<TParameter, T> update)
		{
			Assert.IsNotNull(update, nameof(update));
			this.parameter = parameter;
			value = initialValue;
			this.update = update;
			dirty = false;
		}

		public void Invalidate()
		{
			dirty = true;
		}

		public void Invalidate(TParameter parameter)
		{
			this.parameter = parameter;
			dirty = true;
		}

		public TParameter Parameter
		{
			get => parameter;
			set { Invalidate(value); }
		}

		public T Value
		{
			get
			{
				if (dirty)
				{
					value = update(parameter);
					dirty = false;
				}

				return value;
			}
		}

		public static implicit operator T(Cached<T, TParameter> value) => value.Value;
	}
}
