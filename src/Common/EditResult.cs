// Some edit windows hand their record back as EditResult; their callers take it as an
// IdentityHolder: the same type.
global using EditResult = IdentityHolder;
