/*
 * Callback reporting a record change mode, the ViewObjRecord, the item and its row.
 */
using Civilization.Core.Net;

public delegate void ViewObjRecordDelegateFunction<T>(RecordMode mode, ViewObjRecord<T> record, T item, int row);
