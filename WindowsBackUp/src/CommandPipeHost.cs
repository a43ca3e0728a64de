using WindowsBackUp.Helper;

public sealed class CommandPipeHost:System.IDisposable {
System.Threading.CancellationTokenSource commandCancellation=new System.Threading.CancellationTokenSource();
System.Threading.CancellationTokenSource activationCancellation=new System.Threading.CancellationTokenSource();
System.IO.Pipes.NamedPipeServerStream commandPipe;
System.IO.Pipes.NamedPipeServerStream activationPipe;
public CommandPipeHost() {
}
static readonly object instanceLock=new object();
static CommandPipeHost instance=null;
/// <summary>
/// Creates the shared host on first use, under a lock.
/// </summary>
public static CommandPipeHost GetInstance() {
object syncRoot=instanceLock;
bool lockTaken=false;
try {
System.Threading.Monitor.Enter(syncRoot,ref lockTaken);
if(instance==null) {
instance=new CommandPipeHost();
}
}
finally {
if(lockTaken)
System.Threading.Monitor.Exit(syncRoot);
}
return instance;
}
public void StartCommandListener() {
try {
System.Threading.Tasks.Task.Factory.StartNew(async()=>{
try {
// Cancellation is checked only between connections, so a cancelled loop exits at its next pass.
while(!commandCancellation.IsCancellationRequested) {
try {
// The pipe is kept in a field so the Stop methods can dispose it and break a blocked
// WaitForConnection, which then surfaces in the catch below.
using(commandPipe=new System.IO.Pipes.NamedPipeServerStream(ExecutionGuard.aup(249356000),System.IO.Pipes.PipeDirection.In,-1,System.IO.Pipes.PipeTransmissionMode.Byte,System.IO.Pipes.PipeOptions.Asynchronous)) {
AppLogger3.LogInfo(ExecutionGuard.aup(249355967));
commandPipe.WaitForConnection();
AppLogger3.LogInfo(ExecutionGuard.aup(249355928));
using(System.IO.StreamReader reader=new System.IO.StreamReader(commandPipe)) {
// Each connection delivers one line, a JSON array of job numbers; anything after the first line is
// ignored.
string line=await reader.ReadLineAsync();
System.Collections.Generic.List<long> taskIds=SerializableHelper.DerializeJson<System.Collections.Generic.List<long>>(line);
ScheduledTaskRunner.GetInstance().EnqueueTaskIds(taskIds);
}
}
commandPipe.Dispose();
commandPipe=null;
}
catch(System.Exception ex) {
commandPipe?.Dispose();
commandPipe=null;
AppLogger3.LogInfo(ExecutionGuard.aup(249356154)+ex.Message);
}
// Runs after every connection, whether it succeeded or failed, so a loop that keeps failing
// retries every two seconds instead of spinning.
System.Threading.Thread.Sleep(2000);
}
}
catch(System.Exception ex) {
AppLogger3.LogInfo(ExecutionGuard.aup(249356122)+ex.Message);
}
},System.Threading.Tasks.TaskCreationOptions.LongRunning);
}
catch(System.Exception ex) {
AppLogger3.LogInfo(ExecutionGuard.aup(249354361)+ex.Message);
}
}
public void StartActivationListener() {
try {
System.Threading.Tasks.Task.Factory.StartNew(async()=>{
try {
while(!activationCancellation.IsCancellationRequested) {
try {
using(activationPipe=new System.IO.Pipes.NamedPipeServerStream(ExecutionGuard.aup(249323048),System.IO.Pipes.PipeDirection.In,-1,System.IO.Pipes.PipeTransmissionMode.Byte,System.IO.Pipes.PipeOptions.Asynchronous)) {
AppLogger3.LogInfo(ExecutionGuard.aup(249356082));
activationPipe.WaitForConnection();
AppLogger3.LogInfo(ExecutionGuard.aup(249356046));
using(System.IO.StreamReader reader=new System.IO.StreamReader(activationPipe)) {
string line=await reader.ReadLineAsync();
AppLogger3.LogInfo(ExecutionGuard.aup(249356275)+line);
// Any other line is logged and otherwise ignored.
if(line==ExecutionGuard.aup(249323014)) {
AppLogger3.LogInfo(ExecutionGuard.aup(249356251));
// The message is sent with itself as the token, so a receiver must register with that same token
// to get it.
TS.MvvmLight.Messaging.Messenger.Default.Send<WindowsBackUp.Models.Enums.MsgType>(WindowsBackUp.Models.Enums.MsgType.OnOpenThisApp,(object)WindowsBackUp.Models.Enums.MsgType.OnOpenThisApp);
}
}
}
activationPipe?.Dispose();
activationPipe=null;
}
catch(System.Exception ex) {
activationPipe?.Dispose();
activationPipe=null;
AppLogger3.LogInfo(ExecutionGuard.aup(249356223)+ex.Message);
}
System.Threading.Thread.Sleep(2000);
}
}
catch(System.Exception ex) {
AppLogger3.LogInfo(ExecutionGuard.aup(249356194)+ex.Message);
}
},System.Threading.Tasks.TaskCreationOptions.LongRunning);
}
catch(System.Exception ex) {
AppLogger3.LogInfo(ExecutionGuard.aup(249354326)+ex.Message);
}
}
public void StopCommandListener() {
commandCancellation?.Cancel();
commandPipe?.Dispose();
}
public void StopActivationListener() {
activationCancellation?.Cancel();
activationPipe?.Dispose();
}
public void Dispose() {
StopCommandListener();
StopActivationListener();
AppLogger3.LogInfo(ExecutionGuard.aup(249354290));
}
}
