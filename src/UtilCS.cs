public static class UtilCS {
	// A new array without the element at index.
	public static T[] ArrayRemoveItemAt<T>(T[] array, int index) {
		var result = new T[array.Length - 1];
		System.Array.Copy(array, 0, result, 0, index);
		System.Array.Copy(array, index + 1, result, index, array.Length - index - 1);
		return result;
	}
}
