// The place of a text cell on a report page, as the page writer's callers call Bounds.
global using CellRect = Bounds;
