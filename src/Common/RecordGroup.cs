// The paging clause of a grid's query: QueryView appends what it returns to its SQL when it
// shows a page other than the first.
public delegate string RecordGroup(QueryView view);
