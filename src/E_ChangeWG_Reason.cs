// Why the model's work group changed (Model.WorkGroupChanged).
public enum E_ChangeWG_Reason
{
	User,
	Drag,
	Connect,
	Group_Add,
	InitPart,
	AssembleAll,
	AssemblePage,
	SetCurrentBag,
	Load,
	Clean,
}
