/* Entry of the PC realtime library qs4RSL.rsl: starts the translated step program (QuickBuilder Support stand-in). */
extern void taskloop(unsigned long parameter);

int qs4RSL_start(unsigned long tasks)
{
	unsigned long i;
	for (i = 0; i < tasks; i++)
		taskloop(i);
	return 0;
}
