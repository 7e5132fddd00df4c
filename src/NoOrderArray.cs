/*
 * Holds class references where removal swaps the last item into the freed slot, so removal needs
 * no shifting and order is not kept. num_ counts live items, while arr_ may hold more slots, which
 * later adds reuse. Reading or writing an index outside 0 to Count-1 returns null or does nothing
 * instead of throwing.
 */
using System.Collections.Generic;

public class NoOrderArray<T> where T : class
{
	protected List<T> arr_;
	
	protected int num_;
	
	public NoOrderArray() : this(4)
	{
		
	}
	
	public NoOrderArray(int capacity)
	{
		arr_ = new List<T>(capacity);
		num_ = 0;
	}
	
	public int Count {
		get { return num_;}
			
	}
	
	public T this [int index] {
		get {
			return index >= 0 && index < num_ ? arr_[index] : null;
		} set {
			if (index >= 0 && index < num_) {
				arr_[index] = value;
			}
		}
	}
	
	public bool Contains(T item) {
		return IndexOf(item) >= 0;
	}
	
	public int IndexOf(T item) {
		for (int i = 0; i < num_; i++) {
			if (arr_[i] == item) {
				return i;
			}
		}
		return -1;
	}
	
	public void Clear(bool trim) {
		for (int i = 0; i < num_; i++) {
			arr_[i] = null;
		}
		num_ = 0;
	}
	
	public void Add(T item) {
		// Duplicates are ignored by a linear search; AddForce skips that check.
		if (IndexOf(item) >= 0) {
			return;
		}
		num_++;
		if (arr_.Count >= num_) {
			arr_[num_ - 1] = item;
		} else {
			arr_.Add(item);
		}
	}

	public void AddForce(T item)
    {
		num_++;
		if (arr_.Count >= num_)
		{
			arr_[num_ - 1] = item;
		}
		else
		{
			arr_.Add(item);
		}
	}

	public void Remove(T item) {
		int i = IndexOf(item);
		if (i >= 0) {
			RemoveAtIndex(i);
		}
	}
	
	public T RemoveAtIndex(int index) {
		if (index >= 0 && index < num_) {
			num_--;
			T t = arr_[index];
			// Removing index 0 from [a, b, c] leaves [c, b] and nulls the old last slot.
			arr_[index] = arr_[num_];
			arr_[num_] = null;
			return t;
		}
		return null;
	}
}
