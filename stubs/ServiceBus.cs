// Stand-in for Azure Service Bus: takes any token and writes each message body into FOLDER, named after its Subject.
#:package AMQPNetLite.Core@2.5.5
using Amqp;
using Amqp.Framing;
using Amqp.Listener;
using Amqp.Sasl;

var host = new ContainerHost(new Address("amqp://127.0.0.1:5672"));
host.Listeners[0].SASL.EnableMechanism("MSSBCBS", SaslProfile.Anonymous);
var processor = new Processor(Directory.CreateDirectory(args[0]).FullName);
host.RegisterRequestProcessor("$cbs", processor);
host.RegisterMessageProcessor("queue", processor);
// Each attach answer needs a largest message size; all links but the token ones go to the queue
host.AddressResolver = (_, attach) =>
{
    attach.MaxMessageSize = 256 * 1024;
    return attach.Role || attach.Target is Target { Address: "$cbs" } ? null : "queue";
};
host.Open();
Console.WriteLine("Service Bus stand-in listening on 127.0.0.1:5672");
Thread.Sleep(Timeout.Infinite);

class Processor(string folder) : IMessageProcessor, IRequestProcessor
{
    public int Credit => 100;

    public void Process(RequestContext requestContext) => requestContext.Complete(new Message { ApplicationProperties = new() { ["status-code"] = 200 } });

    public void Process(MessageContext messageContext)
    {
        // A batch holds one encoded message in each Data section
        var message = messageContext.Message;
        var messages = message.BodySection is DataList batch ? Enumerable.Range(0, batch.Count).Select(i => Message.Decode(batch[i].Buffer)) : [message];
        foreach (var received in messages)
        {
            File.WriteAllBytes(Path.Combine(folder, received.Properties.Subject), (byte[])received.Body);
        }

        messageContext.Complete();
    }
}
